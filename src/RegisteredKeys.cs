using System;
using System.Collections;
using System.Text;
using Microsoft.Win32;

namespace IXMENEX
{
	/// <summary>
	/// A collection of license keys
	/// </summary>
	internal class RegisteredKeys : CollectionBase
	{
		public RegisteredKeys(String Buffer) 
		{
			Parse(Buffer);
		}

		/// <summary>
		/// Construct an empty key collection to start with
		/// </summary>
		/// <remarks>You must add keys to this collection</remarks>
		public RegisteredKeys() 
		{
		}
		
		/// <summary>
		/// Add a key to the collection
		/// </summary>
		/// <param name="NewKeyInfo"></param>
		public KeyInfo Add(KeyInfo NewKeyInfo)
		{
			List.Add(NewKeyInfo);
			return NewKeyInfo;
		}
		
		/// <summary>
		/// Remove a key from the collection
		/// </summary>
		/// <param name="RemoveKeyInfo"></param>
		public void Remove(KeyInfo RemoveKeyInfo)
		{
			List.Remove(RemoveKeyInfo);
		}
		
		/// <summary>
		/// Indexer into the key collection
		/// </summary>
		public KeyInfo this[int index]
		{
			get
			{
				return (KeyInfo)this.List[index];
			}
			set
			{
				this.List[index] = value;
			}
		}
		
		/// <summary>
		/// True if any key in the collection is a multi key
		/// </summary>
		public bool Multi
		{
			get 
			{
				foreach (KeyInfo ki in this) 
				{
					if (ki.Multi) 
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// True if the collection holds any keys
		/// </summary>
		/// <returns></returns>
		public bool Extended
		{
			get 
			{
				return Count > 0;
			}
		}
		
		/// <summary>
		/// Parse the regkey buffer of several keys into the license collection
		/// </summary>
		/// <param name="Buffer"></param>
		public void Parse(String Buffer) 
		{
			// Start off clean
			List.Clear();

			// place the licensee, license key and name into tab delimited entries in the List property
			String[] items = Buffer.Split('\t');

			// step through items and make a KeyInfo object out of the components
			for (int i= 0; i+2 < items.Length; i+=3) 
			{
				// Only licensee and key are checked; Name is stored as given. Triples that fail
				// validation are dropped without notice.
				KeyInfo ki = ValidateCBALicense(items[i], items[i+1], items[i+2]);
				if (ki != null) 
				{
					List.Add(ki);
				}
			}
		}

		/// <summary>
		/// Package the collection into a buffer that can be saved in the registry
		/// </summary>
		/// <returns></returns>
		public override String ToString() 
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyInfo ki in List) 
			{
				// Tabs go only between fields, matching what Parse splits on. A tab inside a field
				// would shift every later triple.
				if (sb.Length > 0) 
				{
					sb.Append('\t');
				}
				sb.Append(ki.Licensee);
				sb.Append('\t');
				sb.Append(ki.LicenseKey);
				sb.Append('\t');
				sb.Append(ki.Name);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Validate the license key just entered
		/// </summary>
		/// <remarks>
		/// Both the standard and the extended key types are tried.
		/// </remarks>
		/// <param name="Licensee"></param>
		/// <param name="LicenseKey"></param>
		/// <param name="Name"></param>
		/// <returns>KeyInfo if the key was valid</returns>
		static public KeyInfo ValidateCBALicense(String Licensee, String LicenseKey, String Name) 
		{
			LicenseKey SpinSafeKey = new LicenseKey();
			SpinSafeKey.AddSwapBits(0, 2, 2, 4);
			SpinSafeKey.AddSwapBits(0, 4, 1, 6);

			DateTime ExpirationDate = DateTime.MinValue;
			ushort KeyType = 0;
			// 1001 is tried first. The key is marked extended only when it validates as 1002.
			for (KeyType = 1001; KeyType <= 1002; KeyType ++) 
			{
				uint nuNumber;
				if (SpinSafeKey.ValidateKey(LicenseKey, "EXAMPLE LABS CBA II", Licensee, "", KeyType, out ExpirationDate, out nuNumber)) 
				{
					return new KeyInfo(Licensee, Name, ExpirationDate, nuNumber, LicenseKey, KeyType == 1002);
				}
			}
			return null;
		}
	}	
}
