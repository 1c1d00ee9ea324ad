using System.Security.Cryptography;
using System.Text;

namespace Crypt {
	/// <summary>
	/// AES-256 (CBC, PKCS7) for the data that goes over the wire (EncryptAES/DecryptAES, the server's key)
	/// and the data kept on the device (EncryptAESLocal/DecryptAESLocal, the device's key).
	/// The keys below are placeholders: the real ones are set where the app is built.
	/// </summary>
	public class AES {
		private const string AES_KEY       = "YOUR_AES_KEY_0123456789abcdefghi";
		private const string AES_IV        = "YOUR_AES_IV_0123";
		private const string AES_KEY_LOCAL = "YOUR_LOCAL_KEY_0123456789abcdefg";
		private const string AES_IV_LOCAL  = "YOUR_LOCAL_IV_01";

		public byte[] EncryptAES (byte[] src) {
			return transform(src, AES_KEY, AES_IV, true);
		}

		public byte[] DecryptAES (byte[] src) {
			return transform(src, AES_KEY, AES_IV, false);
		}

		public byte[] EncryptAESLocal (byte[] src) {
			return transform(src, AES_KEY_LOCAL, AES_IV_LOCAL, true);
		}

		public byte[] DecryptAESLocal (byte[] src) {
			return transform(src, AES_KEY_LOCAL, AES_IV_LOCAL, false);
		}

		private byte[] transform (byte[] src, string key, string iv, bool encrypt) {
			using (Aes aes = Aes.Create()) {
				aes.Key = Encoding.UTF8.GetBytes(key);
				aes.IV  = Encoding.UTF8.GetBytes(iv);
				using (ICryptoTransform t = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor()) {
					return t.TransformFinalBlock(src, 0, src.Length);
				}
			}
		}
	}
}
