/*
 * Static helpers for a Unity game, held in one class with no instance state: vector and trajectory
 * math, walks over transform and collider hierarchies, lenient readers for loosely typed
 * dictionary values, readable time text, and password-based AES string encryption with Base64
 * output. The methods do not depend on each other's call order. The only shared state is
 * read-only: the hex digit table, the preset colours and the fixed epoch used by Seconds. The
 * public string Encrypt and Decrypt wrap private byte-level versions, log any exception and return
 * null instead of throwing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;

public class SSTools
{
	public static readonly Color orange = new Color(1.0f, 0.55f, 0.0f);
	public static readonly Color darkgreen = new Color(0f, 0.67f, 0f);

	public delegate void Callback();
	public delegate void CallbackArg(object arg);
	public delegate bool IsCallbackArg(object arg);

	public static readonly Color reflectiongrey = new Color(0.58f, 0.58f, 0.60f);
	
	public static void CopyMaterial(Material destination, Material source)
	{
		// The shader is assigned before the properties are copied, so the destination takes on the
		// source's property set first.
		destination.shader = source.shader;
		destination.CopyPropertiesFromMaterial(source);
	}


	
	////////////////////////////////////////////////////////////////////////////////
	// GHEX - byte buf to string service
	////////////////////////////////////////////////////////////////////////////////
	static char[] gHexMap = {'0','1','2','3','4','5','6','7','8','9','A','B','C','D','E','F'};

	/// <summary>
	/// Each byte becomes two uppercase hex digits, high nibble first, so {0x1F, 0xA0} gives "1FA0"
	/// and the result is always twice the buffer length.
	/// </summary>
	public static string GetHexString(Byte[] buf)
	{
		StringBuilder str = new StringBuilder(buf.Length * 2);
		
		for (int i = 0; i != buf.Length; ++i)
		{
			str.Append(gHexMap[(buf[i] >> 4) & 0xF]);
			str.Append(gHexMap[(buf[i] >> 0) & 0xF]);
		}
		
		return str.ToString();
	}
	
	/// <summary>
	/// Takes the launch angle in degrees and returns a velocity vector tilted up by that angle
	/// toward the target. The speed comes from solving y = x·tanθ − g·x²/(2v²cos²θ) for v, using
	/// 1+tan² = 1/cos². For example, x=10, y=0, θ=45° and g=9.81 give v² = 9.81·100·2/20 = 98.1, so
	/// v ≈ 9.9.
	/// </summary>
	public static Vector3 GetProjectileSpeed(Vector3 target, Vector3 origin, float angle)
	{
		Vector3 direction = target - origin;  // get target direction
		float y = direction.y;            // get Y value
		direction.y = 0;                  // get tensor distance
		float x = direction.magnitude;    // get X value
		float tangent = Mathf.Tan(angle * Mathf.Deg2Rad); // calculate the tangent of firing angle
		// The horizontal direction is raised to x·tanθ so that its normalized form points along
		// the launch angle.
		direction.y = x * tangent;        // direction Y value
		
		// when target is higher than the projectile launch angle, it's impossible to hit the target, we choose a very larget value to getting closer to the target.
		if (direction.y < y)
			return 2 * direction.normalized;
		else
			// if target is within the range, return calculated velocity vector
			return Mathf.Sqrt(Physics.gravity.magnitude * Mathf.Pow(x, 2) * (Mathf.Pow(tangent, 2) + 1) / (2 * (x * tangent - y))) * direction.normalized;
	}

	/// <summary>
	/// Returns the angle in degrees between the direction to the target and that direction's
	/// horizontal projection, negated when the target is lower. For example, dir (1,1,0) gives 45
	/// and (1,-1,0) gives -45.
	/// </summary>
	public static float ElevationAngle(Vector3 target, Vector3 origin)
	{
		Vector3 dir = target - origin;
		float angle;
		Vector3 flat = new Vector3(dir.x, 0, dir.z);
		angle = Vector3.Angle(dir, flat);
		
		if (angle > 90)
		{
			angle -= 90;
		}
		else if (angle < -90){
			angle -= 90;
		}
		
		if (dir.y < 0){
			angle = -angle;
		}
		
		return angle;
	}
	
	//Ignore Collisions 
	public static void IgnoreCollision(GameObject go, Collider col, bool ignore = true, bool recursive = true)
	{
		// Colliders that are missing or disabled are skipped, but the walk still descends into the
		// children.
		Collider collider = go.GetComponent<Collider> ();
		
		if (collider != null && collider.enabled)
		{
			Physics.IgnoreCollision(collider, col, ignore);
		}
		
		if (recursive)
		{
			Transform tf = go.transform;
			
			for (int i = 0; i < tf.childCount; i++)
			{
				IgnoreCollision (tf.GetChild(i).gameObject, col, ignore, recursive);
			}
		}
	}
	
	/// <summary>
	/// Searches depth-first: each child's name is checked, then its subtree is searched before the
	/// next sibling. The parent itself is never matched, and null is returned when nothing matches.
	/// </summary>
	public static Transform FindChildTransform(string name, Transform parent, bool recursion = true)
	{
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform current = parent.GetChild(i);
			if (current.name == name)
				return current;
			if (recursion && current.childCount > 0)
			{
				Transform found = FindChildTransform(name, current);
				if (found != null)
					return found;
			}
		}
		return null;
	}
	
	public static Vector3 GetQuadradicBezierArc(Vector3 p0, Vector3 p1, Vector3 c, float t)
	{
		// At t=0 this gives p0 and at t=1 it gives p1; at t=0.5 it gives 0.25·p0 + 0.5·c +
		// 0.25·p1, so c pulls the arc toward itself without being reached.
		return Mathf.Pow(1 - t, 2) * p0 + 2 * t * (1 - t) * c + Mathf.Pow (t, 2) * p1;
	}
	
	public static Transform GetRootTransform(Transform tf)
	{
		while (tf.parent != null)
			tf = tf.parent;
		return tf;
	}

	/// <summary>
	/// A null dictionary, a missing key or an unconvertible value each yield 0. Strings are parsed,
	/// and any other type reaches TryParse as null and fails.
	/// </summary>
	public static int GetDictInt(string key, IDictionary dict)
	{
		if (dict == null)
			return 0;
		if (dict.Contains(key))
		{
			object val = dict[key];
			if (val is long)
				return (int) ((long) val);
			else
			if (val is int)
				return (int) val;
			else
			if (val is float)
				return Mathf.RoundToInt((float) val);
			else
			if (val is double)
				return Mathf.RoundToInt((float) (double) val);
			int n;
			if (int.TryParse(val as string, out n))
				return n;
			return 0;
		}
		
		return 0;
	}

	/// <summary>
	/// Unlike GetDictInt, float and double values are not converted here; they reach TryParse as
	/// null and yield 0.
	/// </summary>
	public static long GetDictLong(string key, IDictionary dict)
	{
		if (dict == null)
			return 0L;
		if (dict.Contains(key))
		{
			object val = dict[key];
			if (val is long)
				return (long) val;
			else
			if (val is int)
				return (long) (int) val;
			long n;
			if (long.TryParse(val as string, out n))
				return n;
			return 0L;
		}

		return 0L;
	}

	public static float GetDictFloat(string key, IDictionary dict)
	{
		if (dict == null)
			return 0f;
		if (dict.Contains(key))
			return GetFloat(dict[key]);
		return 0f;
	}

	public static string GetDictString(string key, IDictionary dict)
	{
		if (dict == null)
			return string.Empty;
		// A value that is present but not a string gives null, while a missing key gives the empty
		// string.
		if (dict.Contains(key))
			return dict[key] as string;
		return string.Empty;
	}

	/// <summary>
	/// Numeric types are cast directly. Strings are parsed with the current culture's number
	/// format, and anything else gives 0.
	/// </summary>
	public static float GetFloat(object val)
	{
		if (val is double)
			return (float) (double) val;
		else
		if (val is float)
			return (float) val;
		else
		if (val is long)
			return (float) (long) val;
		else
		if (val is int)
			return (float) (int) val;
		float f;
		if (float.TryParse(val as string, out f))
			return f;
		return 0f;
	}

	public static bool GetDictBool(string key, IDictionary dict)
	{
		if (dict == null)
			return false;
		if (dict.Contains(key))
		{
			object val = dict[key];
			if (val is bool)
				return (bool) val;
			if (val is int)
				return ((int) val) != 0;
			if (val is long)
				return ((long) val) != 0L;
			bool b;
			// bool.TryParse accepts "true" or "false" in any letter case.
			if (bool.TryParse(val as string, out b))
				return b;
			return false;
		}
		return false;
	}

	/// <summary>
	/// Zero parts are left out, so 90061 gives "1 day 1 hour 1 minute 1 second", 3600 gives "1
	/// hour", and 0 or a negative value gives the empty string.
	/// </summary>
	public static string FormatTime(int secs)
	{
		int iD = secs / (3600*24);
		int iH = (secs % (3600*24)) / 3600;
		int iM = (secs % 3600) / 60;	
		int iS = (secs % 60);

		string result = string.Empty;

		if (iD > 0)
		{
			result += iD.ToString();
			if (iD == 1)
				result += " day";
			else
				result += " days";
		}
		
		if (iH > 0)
		{
			if (result.Length > 0)
				result += " ";
			result += iH.ToString();
			if (iH == 1)
				result += " hour";
			else
				result += " hours";
		}

		if (iM > 0)
		{
			if (result.Length > 0)
				result += " ";
			result += iM.ToString();
			if (iM == 1)
				result += " minute";
			else
				result += " minutes";
		}

		if (iS > 0)
		{
			if (result.Length > 0)
				result += " ";
			result += iS.ToString();
			if (iS == 1)
				result += " second";
			else
				result += " seconds";
		}

		return result;
	}

	public static string FormatMinutes(int secs)
	{
		// Whole minutes are truncated: 119 gives "1 minute" and anything under 60 gives "< 1
		// minute".
		int iM = secs / 60;	
		
		string result = string.Empty;

		if (iM > 0)
		{
			result += iM.ToString();
			if (iM == 1)
				return result + " minute";
			return result + " minutes";
		}

		return "< 1 minute";
	}




		
	public static string Encrypt(string input, string password, byte[] salt)
	{
		try
		{
			return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(input), password, salt));
		}
		catch (Exception x)
		{
			Debug.Log(x.Message);
			return null;
		}
	}
	
	/// <summary>
	/// The key and IV are both derived from the password and salt, so Decrypt needs the same pair.
	/// With AesManaged's default 256-bit key and 128-bit block, that is 32 key bytes followed by 16
	/// IV bytes.
	/// </summary>
	private static byte[] Encrypt(byte[] input, string password, byte[] salt)
	{
		var pdb = new Rfc2898DeriveBytes(password, salt);
		MemoryStream ms = new MemoryStream();
		Aes aes = new AesManaged();
		aes.Key = pdb.GetBytes(aes.KeySize / 8);
		aes.IV = pdb.GetBytes(aes.BlockSize / 8);
		CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write);
		cs.Write(input, 0, input.Length);
		// Closing the crypto stream writes the final padded block; the memory stream's bytes are
		// only complete after this call.
		cs.Close();
		return ms.ToArray();
	}
	
	public static string Decrypt(string input, string password, byte[] salt)
	{
		try
		{
			byte[] bytesDecrypted = Decrypt(Convert.FromBase64String(input), password, salt);
			return Encoding.UTF8.GetString(bytesDecrypted, 0, bytesDecrypted.Length);

		}
		catch (Exception x)
		{
			Debug.Log(x.Message);
			return null;
		}
	}
	
	private static byte[] Decrypt(byte[] input, string password, byte[] salt)
	{
		var pdb = new Rfc2898DeriveBytes(password, salt);
		MemoryStream ms = new MemoryStream();
		Aes aes = new AesManaged();
		aes.Key = pdb.GetBytes(aes.KeySize / 8);
		aes.IV = pdb.GetBytes(aes.BlockSize / 8);
		// A wrong password or salt usually fails the padding check on Close, and the public
		// wrapper turns that into null.
		CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write);
		cs.Write(input, 0, input.Length);
		cs.Close();
		return ms.ToArray();
	}

	public static byte[] GetMD5(string data)
	{
		return new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(data));
	}

	public static string GetBase64(byte[] data)
	{
		return Convert.ToBase64String(data);
	}

	public static string GetBase64dux(byte[] data)
	{
		// Same as GetBase64, except that every '/' is replaced by '~'.
		return Convert.ToBase64String(data).Replace('/','~');
	}

	public static byte[] GetBytes(string base64string)
	{
		return Convert.FromBase64String(base64string);
	}




	// sound
	public static void PlayOneShot(AudioSource audio, AudioClip clip)
	{
		// The volume stays on the source afterwards, so later clips played through it use the same
		// level.
		audio.volume = LocalPlayer.Instance().SoundFxVolume;
		audio.PlayOneShot(clip);
	}

	public static void LookAtTarget(Transform transf, Transform target)
	{
		Vector3 pos = target.position;		
		// The height is flattened to the transform's own, so the turn is about the vertical axis
		// only.
		pos.y = transf.position.y;
		transf.LookAt(pos);
	}
	
	public static object GetDeviceDescription()
	{
		return SystemInfo.deviceModel + ", " + SystemInfo.graphicsDeviceName;
	}
	
	/// <summary>
	/// Walks up from tf, so it also returns true when tf is the parent itself.
	/// </summary>
	public static bool IsParentTransform(Transform tf, Transform parent)
	{
		while (tf != null)
		{
			if (tf == parent)
				return true;
			
			tf = tf.parent;
		}
		
		return false;
	}
	
	public static uint RotateLeft(uint value, int count)
	{
		// C# masks a uint shift count to its low 5 bits, so count 0 returns the value unchanged;
		// RotateLeft(0x80000001, 1) gives 0x00000003.
		return (value << count) | (value >> (32-count));
	}
	
	public static uint RotateRight(uint value, int count)
	{
		return (value >> count) | (value <<  (32-count));
	}
	
	private static System.DateTime _secsstart = new System.DateTime(2018,1,1);
	
	public static int Seconds()
	{
		// Convert.ToInt32 rounds the fractional seconds to the nearest integer, and a clock set
		// before the epoch is clamped to 0.
		int result = System.Convert.ToInt32((System.DateTime.UtcNow - _secsstart).TotalSeconds);
		
		if (result < 0)
			result = 0;
		
		return result;
	}
	
	/// <summary>
	/// Counts the slots before the first null, so {a, b, null, c} gives 2.
	/// </summary>
	public static int GetArrayLength(object[] ar)
	{
		int i = 0;
		for (; i < ar.Length; ++i)
			if (ar[i] == null)
				return i;
		return i;
	}
	
	/// <summary>
	/// Squared 2D distance with no square root, for distance comparisons; (0,0) to (3,4) gives 25.
	/// </summary>
	public static float cDistanceSq(float x0, float y0, float x1, float y1)
	{
		float dx = Mathf.Abs(x0 - x1);
		float dy = Mathf.Abs(y0 - y1);
		return dx * dx + dy * dy;
	}

	public static float ToFloat(object x)
	{
		return (float) System.Convert.ToDouble(x);
	}
	
	public static Bounds CalculateBounds(GameObject go)
	{
		// The box starts as a zero-size point at the object's position, so the result always
		// contains that point even when the colliders lie elsewhere.
		Bounds b = new Bounds(go.transform.position, Vector3.zero);
		
		// Only BoxColliders on the object and its active children are included.
		BoxCollider[] list = go.GetComponentsInChildren<BoxCollider>();
		foreach (Collider c in list)
		{
			b.Encapsulate(c.bounds);
		}
		
		return b;
	}
	
	/// <summary>
	/// Unsigned angle in degrees between the two vectors flattened onto the horizontal plane, made
	/// positive when vec2 lies to the right of vec1. For example, vec1 (0,0,1) and vec2 (1,0,0)
	/// give right (1,0,0) and a result of +90.
	/// </summary>
	public static float SidedAngle (Vector3 vec1, Vector3 vec2)
	{
		// Compare Forward Angle
		Vector3 u1 = vec1; u1.y = 0;
		
		Vector3 right = Vector3.Cross(Vector3.up, u1);
		
		Vector3 u2 = vec2; u2.y = 0;
		float angle = Vector3.Angle(u2, u1);
		return ((Vector3.Dot(u2, right) > 0.0f) ? 1.0f : -1.0f) * angle;
	}
}
