using System.Security.Cryptography;
using UnityEngine;

public class rotpyrcnEThreadJob : ThreadedJob
{
	public string dataIn;
	public string dataOut;
	protected override void ThreadFunction()
	{
	string process1Helper = rotpyrcnE.PrepareForDecryptWWW (dataIn);
	dataOut  = rotpyrcnE.DecryptString (process1Helper);
	}
	protected override void OnFinished()
	{
		Debug.Log ("Decrypt Done!!");
	}
}
