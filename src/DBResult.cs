/*
 * Wraps a server response as a string-keyed dictionary. It is built from JSON text, from
 * AES-128-CBC encrypted MessagePack bytes, or from an already parsed nested dictionary. When
 * parsing or decryption fails, the dictionary is replaced by a single result_code entry set to
 * GameAPIResult.ResultCode.UNKNOWN, so callers still read an error code. Typed reads go through
 * getValue, which falls back to a default. getEnumValue and getNestResult build on it, and
 * getNestResult wraps a sub-dictionary in a new DBResult that carries the same api name and post
 * table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

using MiniJSON;
using MiniMessagePack;
using UnityEngine;

public class DBResult : IEnumerable
{
	// Fields ------
	private IDictionary<string, object> dbResult;
	private string apiName;
	private Hashtable postTable;


	// コンスタラクタ
	public DBResult(string result, string apiName, Hashtable post)
	{
		// A null or empty string leaves dbResult null. empty is then true and getValue returns
		// defaults, while count, keys, values and the enumerator need a non-null dictionary.
		if (String.IsNullOrEmpty(result)) return;
	
		dbResult = (IDictionary<string, object>)Json.Deserialize(result);
	
		// エラーハンドリング
		if (dbResult == null)
		{
			// On this path apiName and postTable are never assigned, so api and post return null.
			setParseError(apiName, post);
			return;
		}

		// パブリック変数を設定
		this.apiName = apiName;
		this.postTable = post;
	}


	// コンストラクタ
	public DBResult(
		byte[] result,
		string apiName,
		Hashtable post
	)
	{
		// An empty byte array leaves dbResult null, as in the string constructor.
		if (result.Length == 0) return;

		byte[] decryptedResult;
		
		try
		{
			// Wrong key material or broken padding surfaces as CryptographicException and becomes
			// the UNKNOWN result.
			decryptedResult = DecryptRJ128(result);
		}
		catch (CryptographicException)
		{
			setParseError(apiName, post);
			return;
		}

		object unpacked;
		
		MiniMessagePacker mmp = new MiniMessagePacker();
		
		try
		{
			// Bytes that decrypt but are not valid MessagePack raise FormatException here.
			unpacked = mmp.Unpack(decryptedResult);
		}
		catch (FormatException)
		{
			setParseError(apiName, post);
			return;
		}

		dbResult = (IDictionary<string, object>)unpacked;

		// エラーハンドリング
		if (dbResult == null)
		{
			setParseError(apiName, post);
			return;
		}

		// パブリック変数を設定
		this.apiName = apiName;
		this.postTable = post;
	}
	
	// ネスト取得用
	public DBResult(
		IDictionary<string, object> dict,
		string apiName = "",
		Hashtable post = null
	)
	{
		// Stores the caller's dictionary reference without parsing, so later changes to it show
		// through this object.
		this.dbResult = dict;
		this.apiName = apiName;
		this.postTable = post;
	}


	/// <summary>
	/// True for a missing dictionary or one with zero entries.
	/// </summary>
	public bool empty { get { return dbResult == null || dbResult.Count <= 0; } }
	public int count { get { return this.dbResult.Count; } }
	public ICollection<string> keys { get { return this.dbResult.Keys; } }
	public ICollection<object> values { get { return this.dbResult.Values; } }
	public object this[string key] { get { return this.getValue<object>(key, null); } }

	public string api { get { return this.apiName; } }

	public Hashtable post { get { return this.postTable; } }

	
	public IEnumerator GetEnumerator()
	{
		return this.dbResult.GetEnumerator();
	}

	
	public bool containsKey(string key)
	{
		if (dbResult == null) return false;
		return dbResult.ContainsKey(key);
	}


	/// <summary>
	/// A value of the requested type is returned as is. Any other value is converted with
	/// Convert.ChangeType, so a stored long 5 read as int gives 5. An InvalidCastException is
	/// logged and yields defaultValue, as does a missing key or missing dictionary.
	/// </summary>
	public TYPE getValue<TYPE>(string key, TYPE defaultValue = default(TYPE))
	{
		if (dbResult == null) return defaultValue;

		object obj = 0;
		bool b = dbResult.TryGetValue(key, out obj);
		if (b)
		{
			TYPE result = default(TYPE);
			if (obj is TYPE)
			{
				result = (TYPE)obj;
			}
			else
			{
				try
				{
					result = (TYPE)Convert.ChangeType(obj, typeof(TYPE));
				}
				catch (InvalidCastException e)
				{
					Debug.LogWarning(
						"<key=" + key + ",type=" + (obj == null ? "null" : obj.GetType().ToString()) + ">\n" + e.ToString()
					);
					result = defaultValue;
				}
			}
			return result;

		}
		return defaultValue;
	}

	public TYPE getEnumValue<TYPE>(string key, TYPE defaultValue)
	{
		// int.MinValue serves as the not-found marker, so a stored value equal to int.MinValue
		// also returns defaultValue.
		int v = this.getValue<int>(key, int.MinValue);
		if (v == int.MinValue) { return defaultValue; }

		// With an enum that defines 2, a stored 2 parses to that member; a stored 99 that the enum
		// lacks returns defaultValue.
		if (Enum.IsDefined(typeof(TYPE), v))
		{
			return (TYPE)Enum.Parse(typeof(TYPE), v.ToString());
		}

		return defaultValue;
	}


	public DBResult getNestResult(string key)
	{
		// A value that is not a dictionary fails conversion, is logged, and comes back null.
		IDictionary<string, object> dict
			= this.getValue<IDictionary<string, object>>(key, null);

		if (dict != null)
		{
			return new DBResult(dict, apiName, postTable);
		}

		return null;
	}

	// ------------------------------------------------------------------------
	// ■内部メソッド

	// パース失敗時の対応
	protected void setParseError(string apiName, Hashtable post)
	{
		// Discards whatever was parsed and leaves result_code as the one entry, so callers check
		// the code the usual way.
		dbResult = new Dictionary<string, object>()
		{
			{"result_code", GameAPIResult.ResultCode.UNKNOWN}
		};
	}


	/// <summary>
	/// Decrypts with AES-128 (Rijndael, 128-bit block and key) in CBC mode with PKCS7 padding,
	/// using a key and IV Base64-decoded from Cult.Environment.
	/// </summary>
	public byte[] DecryptRJ128(byte[] message)
	{
		RijndaelManaged rj128 = new RijndaelManaged();
		rj128.Padding = PaddingMode.PKCS7;
		rj128.Mode = CipherMode.CBC;
		rj128.KeySize = 128;
		rj128.BlockSize = 128;
		
		byte[] key = Convert.FromBase64String(Cult.Environment.DESCRYPT_KEY);
		byte[] iv = Convert.FromBase64String(Cult.Environment.DESCRYPT_IV);

		ICryptoTransform decryptor = rj128.CreateDecryptor(key, iv);
		
		// Padding is stripped on decryption, so the plaintext is shorter than the ciphertext;
		// bytes past what is read stay zero.
		byte[] decrypted = new byte[message.Length];
		
		// Decryption ----
		MemoryStream mDecrypt = new MemoryStream(message);
		CryptoStream cDecrypt = new CryptoStream(mDecrypt,decryptor,CryptoStreamMode.Read);

		cDecrypt.Read(decrypted,0,decrypted.Length);
		
		return decrypted;
	}
}
