using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// A flat, typed key/value store that Storage saves and loads. Each key holds one value, an
/// int, a bool or a string; a getter returns the given default when the key is missing or holds
/// a value of another type. Keys keep the order they were first set in, so a save is stable.
/// </summary>
public class DataTree : ISerializable
{
    /// <summary>
    /// Version of the binary form, written first.
    /// </summary>
    private const int BINARY_VERSION = 1;

    private const string ROOT_ELEMENT = "DataTree";
    private const string KEY_ATTRIBUTE = "key";
    private const string VALUE_ATTRIBUTE = "value";

    /// <summary>
    /// Type tags of the binary form; their names are the element names of the XML form.
    /// </summary>
    private enum EntryType : byte
    {
        Int32 = 1,
        Boolean = 2,
        String = 3
    }

    private Dictionary<string, object> _values = new Dictionary<string, object>();
    private List<string> _keys = new List<string>();

    #region Typed access

    /// <summary>
    /// The int stored under the key, or defaultValue.
    /// </summary>
    public int GetInt32(string key, int defaultValue)
    {
        object value;
        if (_values.TryGetValue(key, out value) && value is int)
        {
            return (int)value;
        }
        return defaultValue;
    }

    /// <summary>
    /// Stores an int under the key, replacing whatever it held.
    /// </summary>
    public void SetInt32(string key, int value)
    {
        Set(key, value);
    }

    /// <summary>
    /// The bool stored under the key, or defaultValue.
    /// </summary>
    public bool GetBoolean(string key, bool defaultValue)
    {
        object value;
        if (_values.TryGetValue(key, out value) && value is bool)
        {
            return (bool)value;
        }
        return defaultValue;
    }

    /// <summary>
    /// Stores a bool under the key, replacing whatever it held.
    /// </summary>
    public void SetBoolean(string key, bool value)
    {
        Set(key, value);
    }

    /// <summary>
    /// The string stored under the key, or defaultValue.
    /// </summary>
    public string GetString(string key, string defaultValue)
    {
        object value;
        if (_values.TryGetValue(key, out value) && value is string)
        {
            return (string)value;
        }
        return defaultValue;
    }

    /// <summary>
    /// Stores a string under the key, replacing whatever it held. A null string removes the
    /// key, so the getter gives its default again (null cannot be saved).
    /// </summary>
    public void SetString(string key, string value)
    {
        if (value == null)
        {
            Remove(key);
            return;
        }
        Set(key, value);
    }

    /// <summary>
    /// Removes every key, so every getter gives its default.
    /// </summary>
    public void Clear()
    {
        _values.Clear();
        _keys.Clear();
    }

    private void Set(string key, object value)
    {
        if (key == null)
        {
            throw new ArgumentNullException("key");
        }

        if (!_values.ContainsKey(key))
        {
            _keys.Add(key);
        }
        _values[key] = value;
    }

    private void Remove(string key)
    {
        if (key == null)
        {
            throw new ArgumentNullException("key");
        }

        if (_values.Remove(key))
        {
            _keys.Remove(key);
        }
    }

    #endregion

    #region ISerializable implementation

    /// <summary>
    /// Binary form: version (int), count (int), then per key: key (string), type tag (byte),
    /// value (int, bool or string).
    /// </summary>
    public void Serialize(BinaryWriter writer)
    {
        writer.Write(BINARY_VERSION);
        writer.Write(_keys.Count);

        foreach (string key in _keys)
        {
            object value = _values[key];
            writer.Write(key);
            writer.Write((byte)TypeOf(value));

            if (value is int)
            {
                writer.Write((int)value);
            }
            else if (value is bool)
            {
                writer.Write((bool)value);
            }
            else
            {
                writer.Write((string)value);
            }
        }
    }

    /// <summary>
    /// Reads the binary form. The contents are replaced only when the whole form reads well; bad
    /// data throws (Storage then reports the file as corrupted).
    /// </summary>
    public void Deserialize(BinaryReader reader)
    {
        int version = reader.ReadInt32();
        if (version != BINARY_VERSION)
        {
            throw new InvalidDataException(String.Format("DataTree: unknown binary version {0}", version));
        }

        int count = reader.ReadInt32();
        if (count < 0)
        {
            throw new InvalidDataException(String.Format("DataTree: bad entry count {0}", count));
        }

        var values = new Dictionary<string, object>();
        var keys = new List<string>();

        for (int i = 0; i < count; ++i)
        {
            string key = reader.ReadString();
            EntryType type = (EntryType)reader.ReadByte();
            object value;

            switch (type)
            {
                case EntryType.Int32:
                    value = reader.ReadInt32();
                    break;
                case EntryType.Boolean:
                    value = reader.ReadBoolean();
                    break;
                case EntryType.String:
                    value = reader.ReadString();
                    break;
                default:
                    throw new InvalidDataException(String.Format("DataTree: unknown type tag {0} of key '{1}'", (int)type, key));
            }

            Put(values, keys, key, value);
        }

        _values = values;
        _keys = keys;
    }

    /// <summary>
    /// XML form: &lt;DataTree&gt; with one element per key, named after its type:
    /// &lt;Int32 key="BestScore" value="10" /&gt;, &lt;Boolean .../&gt;, &lt;String .../&gt;.
    /// </summary>
    public void Serialize(XmlWriter writer)
    {
        writer.WriteStartDocument();
        writer.WriteStartElement(ROOT_ELEMENT);

        foreach (string key in _keys)
        {
            object value = _values[key];
            writer.WriteStartElement(TypeOf(value).ToString());
            writer.WriteAttributeString(KEY_ATTRIBUTE, key);

            if (value is int)
            {
                writer.WriteAttributeString(VALUE_ATTRIBUTE, XmlConvert.ToString((int)value));
            }
            else if (value is bool)
            {
                writer.WriteAttributeString(VALUE_ATTRIBUTE, XmlConvert.ToString((bool)value));
            }
            else
            {
                writer.WriteAttributeString(VALUE_ATTRIBUTE, (string)value);
            }

            writer.WriteEndElement();
        }

        writer.WriteEndElement();
        writer.WriteEndDocument();
    }

    /// <summary>
    /// Reads the XML form. The contents are replaced only when the whole document reads well;
    /// bad data throws (Storage then reports the file as corrupted).
    /// </summary>
    public void Deserialize(XmlReader reader)
    {
        if (reader.MoveToContent() != XmlNodeType.Element || reader.LocalName != ROOT_ELEMENT)
        {
            throw new XmlException(String.Format("DataTree: <{0}> expected", ROOT_ELEMENT));
        }

        var values = new Dictionary<string, object>();
        var keys = new List<string>();

        if (reader.IsEmptyElement)
        {
            reader.Read();
        }
        else
        {
            reader.ReadStartElement(ROOT_ELEMENT);

            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                string name = reader.LocalName;
                string key = reader.GetAttribute(KEY_ATTRIBUTE);
                string text = reader.GetAttribute(VALUE_ATTRIBUTE);

                if (key == null || text == null)
                {
                    throw new XmlException(String.Format("DataTree: <{0}> needs a key and a value", name));
                }

                object value;
                switch (name)
                {
                    case "Int32":
                        value = XmlConvert.ToInt32(text);
                        break;
                    case "Boolean":
                        value = XmlConvert.ToBoolean(text);
                        break;
                    case "String":
                        value = text;
                        break;
                    default:
                        throw new XmlException(String.Format("DataTree: unknown element <{0}>", name));
                }

                Put(values, keys, key, value);

                // Steps past the element, children included.
                reader.Skip();
            }

            reader.ReadEndElement();
        }

        _values = values;
        _keys = keys;
    }

    #endregion

    private static EntryType TypeOf(object value)
    {
        if (value is int)
        {
            return EntryType.Int32;
        }
        if (value is bool)
        {
            return EntryType.Boolean;
        }
        return EntryType.String;
    }

    /// <summary>
    /// Adds a read entry; a key that appears twice keeps its last value.
    /// </summary>
    private static void Put(Dictionary<string, object> values, List<string> keys, string key, object value)
    {
        if (!values.ContainsKey(key))
        {
            keys.Add(key);
        }
        values[key] = value;
    }
}
