using System.IO;
using System.Xml;

/// <summary>
/// An object that Storage can save to a file and load back, in a binary or an XML form.
/// Deserialize reads exactly what Serialize of the same form wrote.
/// </summary>
public interface ISerializable
{
    /// <summary>
    /// Writes the object in binary form.
    /// </summary>
    void Serialize(BinaryWriter writer);

    /// <summary>
    /// Writes the object as an XML document.
    /// </summary>
    void Serialize(XmlWriter writer);

    /// <summary>
    /// Reads the object back from what Serialize(BinaryWriter) wrote.
    /// </summary>
    void Deserialize(BinaryReader reader);

    /// <summary>
    /// Reads the object back from what Serialize(XmlWriter) wrote.
    /// </summary>
    void Deserialize(XmlReader reader);
}
