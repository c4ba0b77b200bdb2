using System.Collections;
using System.Collections.Generic;

namespace IXMENEX
{
	/// <summary>
	/// The stored test profiles, in the order added. Lookups go by each profile's current Name, so a
	/// profile renamed while in the list is found under its new name.
	/// </summary>
	public class TestProfiles : IEnumerable<TestProfile>
	{
		private readonly List<TestProfile> m_Profiles = new List<TestProfile>();

		public void Add(TestProfile profile)
		{
			m_Profiles.Add(profile);
		}

		public bool Contains(string name)
		{
			return IndexOf(name) >= 0;
		}

		public bool Contains(TestProfile profile)
		{
			return m_Profiles.Contains(profile);
		}

		public bool Remove(string name)
		{
			int i = IndexOf(name);
			if (i < 0)
				return false;
			m_Profiles.RemoveAt(i);
			return true;
		}

		public bool TryGetValue(string name, out TestProfile profile)
		{
			int i = IndexOf(name);
			profile = i < 0 ? null : m_Profiles[i];
			return i >= 0;
		}

		private int IndexOf(string name)
		{
			return m_Profiles.FindIndex(p => p.Name == name);
		}

		public IEnumerator<TestProfile> GetEnumerator() { return m_Profiles.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
