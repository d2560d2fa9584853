/*
 * Decrypts dataIn on the job's thread: PrepareForDecryptWWW sets the IV, and DecryptString fills
 * dataOut.
 */
using System.Security.Cryptography;
using UnityEngine;

public class EncryptorThreadJob : ThreadedJob
{
	public string dataIn;
	public string dataOut;
	protected override void ThreadFunction()
	{
	string process1Helper = Encryptor.PrepareForDecryptWWW (dataIn);
	dataOut  = Encryptor.DecryptString (process1Helper);
	}
	protected override void OnFinished()
	{
		Debug.Log ("Decrypt Done!!");
	}
}
