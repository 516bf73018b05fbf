using System;
using System.IO;
using System.Xml;
using uxLib;
using UnityEngine;

/// <summary>
/// Класс, для сохранения/загрузки сериализуемых объектов в/из файлы
/// </summary>
public static class Storage
{
    /// <summary>
    /// Тип файлового формата для сохранения
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// Формат двоичного файла
        /// </summary>
        Binary,

        /// <summary>
        /// Формат XML-файла
        /// </summary>
        XML
    }

    /// <summary>
    /// Postfix имен файла (worker, old, temp, etc...)
    /// </summary>
    private enum Postfix
    {
        None,
        Old,
        Temp
    }

    /// <summary>
    /// Сохранение объекта в файл с заданным именем
    /// </summary>
    /// <param name="instance">Сериализуемый объект</param>
    /// <param name="name">Имя файла для сохранения объекта</param>
    /// <param name="type">Тип формата сохранения объекта</param>
    public static void Save(ISerializable instance, string name, DataType type)
    {
        // The object is written to a _tmp file first, so a crash while writing leaves the current
        // save untouched.
        var fileNameTemp = GetFileName(name, Postfix.Temp);

        var tempStream = File.Create(fileNameTemp);
        if (tempStream == null)
        {
            return;
        }

        var fileName = GetFileName(name, Postfix.None);
        var fileNameOld = GetFileName(name, Postfix.Old);

        switch (type)
        {
            case DataType.Binary:
                using (var writer = new BinaryWriter(tempStream))
                {
                    instance.Serialize(writer);
                }
                break;

            case DataType.XML:
                using (var writer = XmlWriter.Create(tempStream, new XmlWriterSettings { CloseOutput = true }))
                {
                    instance.Serialize(writer);
                }
                // The writer closes the stream, also when Serialize throws, so a later save can
                // make the _tmp file again.
                break;

            default:
                // An unknown type throws after the temp file was created, leaving that _tmp file
                // behind.
                throw new NotSupportedException(String.Format("Saving file '{0}' is faled! {1} datatype is not supported!", name, type));
        }

        // Rotation: the current file becomes _old (replacing any earlier backup), then the temp
        // file becomes current. A crash between the two moves still leaves the _old copy for Load
        // to fall back on.
        if (File.Exists(fileName))
        {
            if (File.Exists(fileNameOld))
            {
                File.Delete(fileNameOld);
            }

            File.Move(fileName, fileNameOld);
        }

        File.Move(fileNameTemp, fileName);
    }

    /// <summary>
    /// Загрузка объекта из файла с заданным именем
    /// </summary>
    /// <param name="instance">Сериализуемый объект</param>
    /// <param name="name">Имя файла для загрузки объекта</param>
    /// <param name="type">Тип формата загружаемого объекта</param>
    /// <param name="forceOld">принудительный загрузка из бэкапа ?</param>
    /// <param name="onError">действия, если операция загрузки провалилась</param>
    /// <returns>Загрузка выполена успешно?</returns>
    public static bool Load(ISerializable instance, string name, DataType type, bool forceOld, Action<Exception> onError = null)
    {
        Stream stream = null;
        string filePath = null;

        // Without forceOld the main file is tried first; when it is missing, the _old backup is
        // used instead.
        if (!forceOld)
        {
            filePath = GetFileName(name, Postfix.None);

            if (File.Exists(filePath))
            {
                stream = File.Open(filePath, FileMode.Open);
            }
        }

        if (stream == null)
        {
            filePath = GetFileName(name, Postfix.Old);

            if (File.Exists(filePath))
            {
                stream = File.Open(filePath, FileMode.Open);
            }
        }

        // No file at all counts as success and leaves the instance unchanged.
        if (stream == null)
        {
            return true;
        }

        try
        {
            switch (type)
            {
                case DataType.Binary:
                    using (var reader = new BinaryReader(stream))
                    {
                        instance.Deserialize(reader);
                    }
                    break;

                case DataType.XML:
                    using (var reader = XmlReader.Create(stream, new XmlReaderSettings { CloseInput = true }))
                    {
                        instance.Deserialize(reader);
                    }
                    break;

                default:
                    throw new NotSupportedException(String.Format("Loading file '{0}' is faled! {1} datatype is not supported!", name, type));
            }
            // Сообщаем, что файл загружен

            Debug.LogFormat("File '{0}' is loaded", filePath);

            return true;
        }
        catch (NotSupportedException ex)
        {
            // An unsupported format is passed on to the caller instead of being reported as a
            // corrupted file.
            throw ex;
        }
        catch (Exception ex)
        {
            Debug.LogErrorFormat("File '{0}' is corrupted. Take a look to the next message for more information", filePath);
            Debug.LogException(ex);

            // Any other exception is treated as corruption: logged, passed to onError, and
            // reported as false.
            if (onError != null)
            {
                onError(ex);
            }

            return false;
        }
    }

    /// <summary>
    /// Загрузка объекта из файла с заданным именем
    /// </summary>
    /// <param name="instance">Сериализуемый объект</param>
    /// <param name="name">Имя файла для загрузки объекта</param>
    /// <param name="type">Тип формата загружаемого объекта</param>
    /// <param name="onFirstAttemptFailed">действия, если первая попытка загрузки провалилась</param>
    /// <param name="onSecondAttemptFailed">действия, если вторая попытка загрузки провалилась</param>
    /// <returns>Загрузка выполена успешно?</returns>
    public static bool Load(ISerializable instance, string name, DataType type, Action<Exception> onFirstAttemptFailed = null, Action<Exception> onSecondAttemptFailed = null)
    {
        // A failed read of the main file retries from the _old backup; a missing main file already
        // falls back inside the first call.
        if (!Load(instance, name, type, false, onFirstAttemptFailed))
        {
            return Load(instance, name, type, true, onSecondAttemptFailed);
        }

        return true;
    }

    /// <summary>
    /// Удаление файла с заданным именем
    /// </summary>
    /// <param name="name">Имя файла для удаления</param>
    public static void Delete(string name)
    {
        // Only the main and _old files are removed; a leftover _tmp file stays.
        var fileName = GetFileName(name, Postfix.None);
        var fileNameOld = GetFileName(name, Postfix.Old);

        if (File.Exists(fileName))
        {
            File.Delete(fileName);
        }
        if (File.Exists(fileNameOld))
        {
            File.Delete(fileNameOld);
        }
    }

    /// <summary>
    /// Проверка существует ли файл с заданным именем
    /// </summary>
    /// <param name="name">Имя файла для проверки</param>
    /// <returns>Результат проверки</returns>
    public static bool FileExists(string name)
    {
        var fileName = GetFileName(name, Postfix.None);
        var fileNameOld = GetFileName(name, Postfix.Old);

        return File.Exists(fileName) || File.Exists(fileNameOld);
    }

    /// <summary>
    /// Получение корректно сформированного имени файла для сохранения/загрузки
    /// </summary>
    /// <param name="name">Имя файла для сохранения/загрузки</param>
    /// <param name="postfix">Тип имени файла</param>
    /// <returns>Корректно сформированное имя файла для сохранения/загрузки</returns>
    private static string GetFileName(string name, Postfix postfix)
    {
        return Path.Combine(uxFoundation.Instance.PersistentDataPath, GetShortFileName(name, postfix));
    }

    /// <summary>
    /// Получение корректно сформированного дополнительного имени файла для сохранения/загрузки
    /// </summary>
    /// <param name="name">Имя файла для сохранения/загрузки</param>
    /// <param name="postfix">Тип имени файла</param>
    /// <returns>Корректно сформированное имя файла для сохранения/загрузки</returns>
    private static string GetShortFileName(string name, Postfix postfix)
    {
        var postfixValue = String.Empty;
        if (postfix == Postfix.Old)
        {
            postfixValue = "_old";
        }
        else if (postfix == Postfix.Temp)
        {
            postfixValue = "_tmp";
        }

        // For example, name "save" gives save.dat, save_old.dat and save_tmp.dat in the persistent
        // data path.
        return String.Format("{0}{1}.dat", name, postfixValue);
    }

}
