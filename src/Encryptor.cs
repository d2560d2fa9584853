/*
 * Encrypts and decrypts strings with Rijndael in CBC mode, carrying ciphertext and IVs as Base64.
 * Init builds the static key and IV from a seeded number generator, so it must run before any
 * other call. EncryptString uses myIV, while decryption reads the separate myIVDec.
 * PrepareForDecryptWWW or DecryptWWW take that IV from the JSON field "iv", next to the ciphertext
 * in "package". All of this state is static and shared by every caller, EncryptorThreadJob
 * included.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Collections;
using UnityEngine;

public static class Encryptor{
	
	private static uint seedA;
	private static uint seedB;
	private static byte[] myKey;
	private static byte[] myIV;
	private static byte[] myIVDec;

	public static void Init(){
		myKey = new byte[32];
		myIV = new byte[16];
		// SetSeeds resets both seeds first, so every Init yields the same key and IV bytes.
		SetSeeds ();
		myKey = GenerateKey (32);
		myIV = GenerateKey (16);
	}
	private static void SetSeeds()
	{
		seedA = 521288629;
		seedB = 362436069;
	}
	/// <summary>
	/// Each seed becomes its low 16 bits times a constant plus its old high 16 bits. The result
	/// adds seedB to seedA shifted left 16, and uint arithmetic wraps on overflow.
	/// </summary>
	public static uint GenerateRandomNumber()
	{
		seedA=36969*(seedA&65535)+(seedA>>16);
		seedB=18000*(seedB&65535)+(seedB>>16);
		return (seedA<<16)+seedB;
	}
	/// <summary>
	/// Fills size/4 words, each written low byte first, so size 16 draws four numbers. A size not
	/// divisible by 4 leaves its last bytes zero.
	/// </summary>
	public static byte [] GenerateKey(int size){
		byte [] key = new byte[size];
		for (int i = 0; i < size/4; i++){
			uint temp = GenerateRandomNumber();
			for (int j = 0; j < 4; j++){
				key [i*4 + j] = (byte)(temp&255);
				temp = temp >> 8;
			}
		}
		return key;
	}
	/// <summary>
	/// Replaces the IV that EncryptString uses with 16 random bytes and returns it in Base64.
	/// </summary>
	public static string GenerateNewIV(){
		myIV = new byte[16];
		new RNGCryptoServiceProvider ().GetBytes (myIV);
		return ConvertByteArraytoString (myIV);
	}
	public static byte[] ConvertStringToByteArray(string strIn){
		byte[] tmpByte = Encoding.UTF8.GetBytes(strIn);
		return tmpByte;

	}
	public static string ConvertByteArraytoString(byte[] byteArrayIn){
		string strOut = Convert.ToBase64String (byteArrayIn);
		return strOut;
	}
	public static string EncryptString(string message){
		string encrypted = null;
		RijndaelManaged rjdmCSP = new RijndaelManaged ();
		rjdmCSP.Key = myKey;
		rjdmCSP.IV = myIV;
		rjdmCSP.Mode = CipherMode.CBC;
		try
		{
			MemoryStream msEncrypt = new MemoryStream();
			using (var csEncrypt = new CryptoStream(msEncrypt, rjdmCSP.CreateEncryptor(myKey, myIV), CryptoStreamMode.Write))
			{
				using (var swEncrypt = new StreamWriter(csEncrypt))
				{
					swEncrypt.Write(message);
					// Closing the writer also closes the CryptoStream, which writes the final
					// padded block; ToArray still works on the closed MemoryStream.
					swEncrypt.Close();
				}
				csEncrypt.Close();
			}
			var streamArray = msEncrypt.ToArray();
			encrypted = Convert.ToBase64String(streamArray);
			msEncrypt.Close();
		}
		catch (CryptographicException exc)
		{
			Console.WriteLine("A Cryptographic error occurred: {0}", exc.Message);
			return null;
		}
		catch (UnauthorizedAccessException exc)
		{
			Console.WriteLine("A file error occurred: {0}", exc.Message);
			return null;
		}
		catch (Exception exc)
		{
			// Unlike the catches above, this one falls through to return encrypted, which stays
			// null unless the failure came after the Base64 step.
			Console.WriteLine("An error occurred: {0}", exc.Message);
		}
		finally
		{
			rjdmCSP.Clear();
		}
		return encrypted;
	}
	public static string PrepareForDecryptWWW(string text){
		Hashtable decodedValues = MiniJsonExtensions.hashtableFromJson (text);
		string t = (string)decodedValues ["package"];
		string ivIn = (string)decodedValues ["iv"];
		myIVDec =  System.Convert.FromBase64String(ivIn);
		return t;
	}
	public static string DecryptWWW(WWW www){
		Hashtable decodedValues = MiniJsonExtensions.hashtableFromJson (www.text);
		string t = (string)decodedValues ["package"];
		string ivIn = (string)decodedValues ["iv"];
		
		myIVDec =  System.Convert.FromBase64String(ivIn);
		string outStr = DecryptString (t);
		return outStr;


	}
	/// <summary>
	/// myIVDec must already be set, and the key is the one Init built.
	/// </summary>
	public static string DecryptString(string cipherText){
		string plaintext = null;
		
			using (Rijndael rijAlg = Rijndael.Create()) {
			rijAlg.Mode = CipherMode.CBC;
			rijAlg.BlockSize = 128;
			rijAlg.Key = myKey;
			rijAlg.IV = myIVDec;
			// Create a decryptor to perform the stream transform.
			ICryptoTransform decryptor = rijAlg.CreateDecryptor (rijAlg.Key, rijAlg.IV);
				

			// Create the streams used for decryption.
			using (MemoryStream msDecrypt = new MemoryStream (System.Convert.FromBase64String (cipherText))) {
				using (CryptoStream csDecrypt = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read)) {
					using (StreamReader srDecrypt = new StreamReader (csDecrypt)) {

						// Read the decrypted bytes from the decrypting stream
						// and place them in a string.
						plaintext = srDecrypt.ReadToEnd ();
					}

				}
			}
			}
		Debug.Log ("decrypt out " + plaintext);
		return plaintext;
	}
}
