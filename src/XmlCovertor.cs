using System;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// An IConverter that writes and reads objects as XML (public fields and properties).
/// </summary>
public class XmlCovertor : IConverter
{
    public string serializeObject(object data)
    {
        using (StringWriter writer = new StringWriter())
        {
            new XmlSerializer(data.GetType()).Serialize(writer, data);
            return writer.ToString();
        }
    }

    public T deserializeObject<T>(string value)
    {
        return (T)deserializeObject(value, typeof(T));
    }

    public object deserializeObject(string value, Type type)
    {
        using (StringReader reader = new StringReader(value))
        {
            return new XmlSerializer(type).Deserialize(reader);
        }
    }
}
