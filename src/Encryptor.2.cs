using System;
using System.Net.Sockets;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;



public class Encryptor
{	
	public static void Init()
	{
		aes128 = new AesManaged();
		aes128.Mode = CipherMode.CBC;
		aes128.Padding = PaddingMode.PKCS7;
		aes128.KeySize = 128;
		aes128.BlockSize = 128;
		returnData = "";
	}
	
	public static string GenerateNewIV()
	{
		aes128.GenerateIV();
		return Convert.ToBase64String(aes128.IV);
	}
	
	public static string EncryptString(string plainText)
	{			
		using(MemoryStream outputStream = new MemoryStream())
		{
			using(CryptoStream cs = new CryptoStream(outputStream, aes128.CreateEncryptor(), CryptoStreamMode.Write))
			{
				using(StreamWriter sw = new StreamWriter(cs)) 
				{
					sw.Write(plainText);
				}
			}
			returnData =  Convert.ToBase64String(outputStream.ToArray());
		}
		
		return returnData;
	}
	
	public static string DecryptString(string encryptedString)
	{
		byte[] encryptedData = Convert.FromBase64String(encryptedString);		
		using(MemoryStream inputStream = new MemoryStream(encryptedData))
		{
			using(CryptoStream cs = new CryptoStream(inputStream, aes128.CreateDecryptor(), CryptoStreamMode.Read))
			{
				using(StreamReader sr = new StreamReader(cs, System.Text.Encoding.UTF8))
				{
					returnData = sr.ReadToEnd();
					return returnData;
				}
			}
		}
	}
	
	public static string DecryptWWW(WWW www)
	{
		Hashtable tempHash = MiniJsonExtensions.hashtableFromJson(www.text);
		Hashtable tempHash2 = tempHash;
		aes128.IV = Convert.FromBase64String((string)tempHash["iv"]);
		#if UNITY_IPHONE
		tempHash =  MiniJsonExtensions.hashtableFromJson( JsonExtensions.UnEscapeString((string)tempHash["package"], '\u005C' ));
		#endif
		#if UNITY_IPHONE
		tempHash2 = MiniJsonExtensions.hashtableFromJson( JsonExtensions.UnEscapeString((string)tempHash["data"], '\u005C') );
		Debug.Log ("iphone "+tempHash2.ToDebugString());
		returnData = EncryptString((string)tempHash["data"]);
		aes128.IV = Convert.FromBase64String((string)tempHash["iv"]);
		Debug.Log ("iphone "+DecryptString(returnData));
		#endif // UNITY_IPHONE
		returnData = DecryptString((string)tempHash2["package"]);
		return returnData;
	}
	
	internal static AesManaged aes128;
	static string returnData;
}
