using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public static class SDUtil
{
	/// <summary>
	/// Lower-case hex MD5 of the bytes, the form the server returns for a stored profile.
	/// </summary>
	public static string Md5Sum(byte[] bytes)
	{
		byte[] hash = MD5.Create().ComputeHash(bytes);
		StringBuilder sb = new StringBuilder(hash.Length * 2);
		for (int i = 0; i < hash.Length; i++)
			sb.Append(hash[i].ToString("x2"));
		return sb.ToString();
	}
}
