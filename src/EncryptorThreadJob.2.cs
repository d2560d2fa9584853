using System;
using System.Net.Sockets;
using System.IO;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;

/// <summary>
/// Runs the decrypt of one reply off the main thread; dataIn must be the Base64 ciphertext and
/// dataOut holds the plaintext once the job finishes.
/// </summary>
public class EncryptorThreadJob : ThreadedJob
{	
	protected override void ThreadFunction()
	{
		dataOut = DecryptString(dataIn);
	}
	
	protected override void OnFinished()
	{
		
	}
	
	string DecryptString(string encryptedString)
	{				
		byte[] encryptedData = Convert.FromBase64String(encryptedString);		
		using(MemoryStream inputStream = new MemoryStream(encryptedData))
		{
			// Uses the shared key and IV in Encryptor.aes128, so the IV must already match this
			// reply before the job starts.
			using(CryptoStream cs = new CryptoStream(inputStream, Encryptor.aes128.CreateDecryptor(), CryptoStreamMode.Read))
			{
				using(StreamReader sr = new StreamReader(cs, System.Text.Encoding.UTF8))
				{
					return sr.ReadToEnd();
				}
			}
		}
	}
	
}
