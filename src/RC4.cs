using System.Text;

/// <summary>
/// The RC4 stream cipher over the UTF-8 bytes of a text, written out as lower-case hex so the
/// result sits inside quoted SQL.
/// </summary>
public class RC4
{
	static byte[] Crypt(byte[] data, string key)
	{
		byte[] k = Encoding.UTF8.GetBytes(key);
		byte[] s = new byte[256];
		for (int i = 0; i < 256; i++) {
			s[i] = (byte)i;
		}
		for (int i = 0, j = 0; i < 256; i++) {
			j = (j + s[i] + k[i % k.Length]) & 255;
			byte t = s[i]; s[i] = s[j]; s[j] = t;
		}
		byte[] output = new byte[data.Length];
		for (int n = 0, i = 0, j = 0; n < data.Length; n++) {
			i = (i + 1) & 255;
			j = (j + s[i]) & 255;
			byte t = s[i]; s[i] = s[j]; s[j] = t;
			output[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 255]);
		}
		return output;
	}

	public static string encode(string text, string key)
	{
		byte[] bytes = Crypt(Encoding.UTF8.GetBytes(text), key);
		StringBuilder hex = new StringBuilder(bytes.Length * 2);
		foreach (byte b in bytes) {
			hex.Append(b.ToString("x2"));
		}
		return hex.ToString();
	}

	public static string decode(string text, string key)
	{
		byte[] bytes = new byte[text.Length / 2];
		for (int i = 0; i < bytes.Length; i++) {
			bytes[i] = System.Convert.ToByte(text.Substring(i * 2, 2), 16);
		}
		return Encoding.UTF8.GetString(Crypt(bytes, key));
	}
}
