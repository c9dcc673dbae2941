using UnityEngine;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The about screen. It holds the licence state that the intro sets and the other screens read, and
/// the addresses of the licence servers on the game's web site.
/// </summary>
[System.Serializable]
public class GUIAbout : MonoBehaviour
{
	public static bool unibill;
	public static AppStore appStore;
	public static bool coincharged;
	public static int koins;
	public static bool unlocked;
	public static string expiration;

	public static string thesaddress = "http://www.gamesite.example/licences/subscription.php";
	public static string thepaddress = "http://www.gamesite.example/licences/payperplay.php";
	public static string themaddress = "http://www.gamesite.example/licences/register.php";

	/// <summary>
	/// The key code for an e-mail and a product: the first 16 hex digits of the SHA-256 of the e-mail
	/// in lower case and the product.
	/// </summary>
	public static string generatePassword (string email, string product)
	{
		byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(email.Trim().ToLowerInvariant() + "/" + product));
		return System.Convert.ToHexString(hash, 0, 8);
	}
}
