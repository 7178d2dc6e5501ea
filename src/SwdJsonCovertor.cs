using System;
using LitJson;

/// <summary>
/// The IConverter of the server packets and the saved game data: JSON through LitJson. Numbers
/// that JSON reads as int, long or double are taken into the narrower or wider field types the
/// packets use; a trailing packet end ("\n\0") is ignored.
/// </summary>
public class SwdJsonCovertor : IConverter
{
    static SwdJsonCovertor()
    {
        JsonMapper.RegisterImporter<double, float>(v => (float)v);
        JsonMapper.RegisterImporter<int, float>(v => v);
        JsonMapper.RegisterImporter<long, float>(v => v);
        JsonMapper.RegisterImporter<int, double>(v => v);
        JsonMapper.RegisterImporter<long, double>(v => v);
        JsonMapper.RegisterImporter<int, long>(v => v);
        JsonMapper.RegisterImporter<int, ulong>(v => (ulong)v);
        JsonMapper.RegisterImporter<long, ulong>(v => (ulong)v);
        JsonMapper.RegisterImporter<int, uint>(v => (uint)v);
        JsonMapper.RegisterImporter<long, uint>(v => (uint)v);
        JsonMapper.RegisterImporter<int, short>(v => (short)v);
        JsonMapper.RegisterImporter<int, byte>(v => (byte)v);
        JsonMapper.RegisterImporter<string, DateTime>(v => DateTime.Parse(v, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind));
        JsonMapper.RegisterExporter<DateTime>((v, w) => w.Write(v.ToString("o", System.Globalization.CultureInfo.InvariantCulture)));
    }

    public string serializeObject(object data)
    {
        return JsonMapper.ToJson(data);
    }

    public string serializeObject<T>(T data)
    {
        return JsonMapper.ToJson(data);
    }

    public T deserializeObject<T>(string value)
    {
        return JsonMapper.ToObject<T>(Trim(value));
    }

    public object deserializeObject(string value, Type type)
    {
        return JsonMapper.ToObject(Trim(value), type);
    }

    private static string Trim(string value)
    {
        return value == null ? null : value.TrimEnd('\0', '\n', '\r', ' ');
    }
}
