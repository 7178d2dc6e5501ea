/*
 * Converts objects to and from Base64 strings that hold their MessagePack encoding, using the
 * MsgPack serializer for type T.
 */
using System.IO;
using MsgPack.Serialization;

public class MessagePackCovertor
{
    public string serializeObjectToString<T>(object obj)
    {
        MessagePackSerializer<T> _serializer;
        _serializer = SerializationContext.Default.GetSerializer<T>();
        MemoryStream _mStream = new MemoryStream();
        _serializer.Pack(_mStream, (T)obj);

        //將記憶體流轉換為字串儲存
        return System.Convert.ToBase64String(_mStream.GetBuffer(), 0, (int)_mStream.Length);
    }



    public T deserializeObject<T>(string ConvertedString)
    {
        MessagePackSerializer<T> _serializer;
        _serializer = MessagePackSerializer.Get<T>();
        //必須用Base64解碼後才能丟進記憶體流
        MemoryStream _mStream = new MemoryStream(System.Convert.FromBase64String(ConvertedString));

        return _serializer.Unpack(_mStream);
    }
}
