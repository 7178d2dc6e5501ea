/*
 * Saves strings and byte arrays to files and loads them back, optionally encrypting them with
 * Rijndael under a key held in a constant. The string methods wrap the byte methods: text becomes
 * UTF-8 bytes, is encrypted, and is stored as Base64, and loading reverses each step. When
 * loading, callers must pass the same flag they used when saving, or decryption throws or the
 * ciphertext comes back unchanged.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class DataSaver
{
	/// <summary>
	/// Its UTF-8 bytes become the key, so their count must be a size Rijndael accepts or setting
	/// Key throws.
	/// </summary>
	private const string keyString = "PLACEHOLDER_KEY_32_BYTES_LONG___";

	public string Encrypt(string toE)
	{
		byte[] plainBytes = Encoding.UTF8.GetBytes(toE);
		byte[] array = Encrypt(plainBytes);
		return Convert.ToBase64String(array, 0, array.Length);
	}

	public byte[] Encrypt(byte[] toE)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(keyString);
		RijndaelManaged rijndaelManaged = new RijndaelManaged();
		rijndaelManaged.Key = bytes;
		// ECB takes no IV, so Decrypt can rebuild a matching transform from the key alone; PKCS7
		// pads to the 16-byte block, so 5 input bytes give 16 and 16 give 32.
		rijndaelManaged.Mode = CipherMode.ECB;
		rijndaelManaged.Padding = PaddingMode.PKCS7;
		ICryptoTransform cryptoTransform = rijndaelManaged.CreateEncryptor();
		return cryptoTransform.TransformFinalBlock(toE, 0, toE.Length);
	}

	public string Decrypt(string toD)
	{
		byte[] encryptedBytes = Convert.FromBase64String(toD);
		byte[] decryptedBytes = Decrypt(encryptedBytes);
		return Encoding.UTF8.GetString(decryptedBytes);
	}

	public byte[] Decrypt(byte[] toD)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(keyString);
		RijndaelManaged rijndaelManaged = new RijndaelManaged();
		rijndaelManaged.Key = bytes;
		rijndaelManaged.Mode = CipherMode.ECB;
		rijndaelManaged.Padding = PaddingMode.PKCS7;
		ICryptoTransform cryptoTransform = rijndaelManaged.CreateDecryptor();
		// Throws CryptographicException when the padding is invalid, as with data that Encrypt did
		// not produce.
		return cryptoTransform.TransformFinalBlock(toD, 0, toD.Length);
	}

	public void CreateFileForStringData(string fileName, string thisData, bool bEncrypt = true)
	{
		FileStream output = File.Open(fileName, FileMode.Create, FileAccess.ReadWrite);
		UTF8Encoding encoding = new UTF8Encoding();
		StreamWriter streamWriter = new StreamWriter(output, encoding);
		string value;
		if (bEncrypt)
		{
			value = Encrypt(thisData);
		}
		else
		{
			value = thisData;
		}
		streamWriter.Write(value);
		streamWriter.Close();
		output.Close();
	}

	public string LoadFileForStringData(string fileName, bool bDecrypt = true)
	{
		FileStream input = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite);
		UTF8Encoding encoding = new UTF8Encoding();
		StreamReader streamReader = new StreamReader(input, encoding);
		string text = streamReader.ReadToEnd();
		streamReader.Close();
		input.Close();
		if (bDecrypt)
		{
			return Decrypt(text);
		}
		return text;
	}

	public void CreateFileForByteData(string fileName, byte[] thisData, bool bEncrypt = true)
	{
		FileStream output = File.Open(fileName, FileMode.Create, FileAccess.ReadWrite);
		UTF8Encoding encoding = new UTF8Encoding();
		BinaryWriter binaryWriter = new BinaryWriter(output, encoding);
		byte[] value;
		if (bEncrypt)
		{
			value = Encrypt(thisData);
		}
		else
		{
			value = thisData;
		}
		// Writes the raw bytes with no length prefix, which is why loading reads the whole file.
		binaryWriter.Write(value);
		binaryWriter.Close();
		output.Close();
	}

	public byte[] LoadFileForByteData(string fileName, bool bDecrypt = true)
	{
		FileStream input = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite);
		UTF8Encoding encoding = new UTF8Encoding();
		BinaryReader binaryReader = new BinaryReader(input, encoding);
		// Throws OverflowException for files longer than int.MaxValue bytes.
		int count = Convert.ToInt32(input.Length);
		byte[] array = binaryReader.ReadBytes(count);
		binaryReader.Close();
		input.Close();
		if (bDecrypt)
		{
			return Decrypt(array);
		}
		return array;
	}

	public bool hasFile(string fileName)
	{
		return File.Exists(fileName);
	}
}
