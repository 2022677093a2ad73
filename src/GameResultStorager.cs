/*
 * Saves and loads one string as an encrypted file: the text is UTF-8 encoded, AES-encrypted, and
 * written as Base64, and reading reverses these steps. The key and IV are derived from the
 * account's UniqueID, so the file can only be read back with the same account value. AES is set up
 * lazily on the first read or write.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Services;

namespace net.calverex.packetqueen {
	public class GameResultStorager {

		//---- CONST VAL ----
		const int IvLength = 16;
		const int PasswordLength = 16;
		const int MagicalSalt = 418525;

		//---- GLOBAL VAL ----
		Aes AesObject;
		string DataFilePath;
		byte[] RandomSeed;
		public bool IsReady { get; private set; }

		public GameResultStorager (string path) {
			
			DataFilePath = path;

			// The first 4 bytes of UniqueID are read as an int and the salt is added with
			// unchecked wrap; GetBytes yields 4 bytes, so key bytes 4–15 are zero.
			int seed = System.BitConverter.ToInt32(AccountInformation.UniqueID, 0);
			Byte[] seedbytearray = System.BitConverter.GetBytes(seed + MagicalSalt);
			RandomSeed = new byte[PasswordLength];
			for(int i=0; i<PasswordLength; i++) {
				if (i < seedbytearray.Length) {
					RandomSeed[i] = seedbytearray[i];
				} else {
					RandomSeed[i] = 0;
				}
			}
		}

		public void InitializeAes () {
			AesObject = Aes.Create();
			AesObject.Key = RandomSeed;
			// UniqueID is used as the IV as it stands, and AES needs 16 bytes here.
			AesObject.IV = AccountInformation.UniqueID;

			IsReady = true;
		}

		public bool WriteTextToStorage (string data) {
			bool result = false;

			if (!IsReady) {
				InitializeAes();
			}

			using (ICryptoTransform encryptor = AesObject.CreateEncryptor()) {
				
				byte[] tempByteArray = System.Text.Encoding.UTF8.GetBytes(data);
				// The default AES padding makes the output a multiple of 16 bytes.
				byte[] encryptedByteArray = encryptor.TransformFinalBlock(tempByteArray, 0, tempByteArray.Length);
				string encryptedStr = System.Convert.ToBase64String(encryptedByteArray);

				// FileMode.Create replaces any existing file.
				using (FileStream outFs = new FileStream(DataFilePath, FileMode.Create)) {
					using (var writer = new StreamWriter(outFs, Encoding.UTF8)) {
						
						writer.Write(encryptedStr);
						writer.Close();
						result = true;
					}
					outFs.Close();
					
				}
	
			}
			
			return result;
		}

		public string ReadTextFromStorage () {
			
			if(!File.Exists(DataFilePath)) {
				// A missing file gives an empty string without setting up AES.
				return "";
			}

			if (!IsReady) {
				InitializeAes();
			}

			string result = "";

			using (FileStream inFs = new FileStream(DataFilePath, FileMode.Open, FileAccess.Read)) {
				using (var reader = new StreamReader(inFs, Encoding.UTF8)) {
					string encryptedStr = reader.ReadToEnd();

					// Text that is not Base64 throws here; a different key or altered data fails
					// in TransformFinalBlock.
					byte[] encryptedByteArray = System.Convert.FromBase64String(encryptedStr);
					
					using (ICryptoTransform decryptor = AesObject.CreateDecryptor()) {
						byte[] resultArray = decryptor.TransformFinalBlock(encryptedByteArray, 0, encryptedByteArray.Length);
						
						result = System.Text.Encoding.UTF8.GetString(resultArray);
					}
					reader.Close();
				}
				inFs.Close();
			}
			return result;
		}
	}
}
