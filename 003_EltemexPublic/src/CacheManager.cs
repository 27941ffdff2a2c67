/*
 * Holds CacheItem objects in two stores: a process-wide table of named groups, each a Hashtable
 * from item name to item, and a per-user Hashtable kept in the ASP.NET session under
 * "__CACHEGROUP". Set and SessionSet create an item on first use, and later calls only replace its
 * value.
 */
using System;
using System.Collections;
using System.Web;

namespace Eltemex.Public
{
	public class CacheManager
	{
		private static Hashtable _groups = new Hashtable();
		private static Hashtable _sessionGroup;

		public static Hashtable Groups
		{
			get
			{
				if (_groups == null)
				{
					_groups = new Hashtable();
				}
				return _groups;
			}
		}

		public static void Clear()
		{
			lock (Groups)
			{ 
				 Groups.Clear();
			}
		}

		public static void Clear(string groupName)
		{
			lock (Groups)
			{
				// The group's items are removed, but the empty group entry stays registered.
				if (Groups.Contains(groupName)) ((Hashtable)Groups[groupName]).Clear();
			}
		}

		/// <summary>
		/// Reads take no lock and return null when either the group or the item is absent.
		/// </summary>
		public static CacheItem Get(string groupName,string itemName)
		{
			if (!Groups.Contains(groupName))
			{
				return null;
			}
			Hashtable items = (Hashtable)Groups[groupName];
			if (!items.Contains(itemName))
			{
				return null;
			}
			return (CacheItem)items[itemName];
		}

		public static CacheItem Set(string groupName,string itemName,CacheType type,object setting,object value)
		{
			lock (Groups)
			{
				Hashtable items = null;
				CacheItem item = null;
				if (!Groups.Contains(groupName))
				{
					items = new Hashtable();
					item = new CacheItem(itemName,type,setting);
					items.Add(itemName,item);
					Groups.Add(groupName,items);

					item.Value = value;
					return item;
				}
				items = (Hashtable)Groups[groupName];
				if (!items.Contains(itemName))
				{
					item = new CacheItem(itemName, type, setting);
					items.Add(itemName, item);
				}
				// An existing item keeps the type and setting it was created with. Only its value
				// is replaced, which also resets its read count and timestamp.
				item = (CacheItem)items[itemName];
				item.Value = value;
				return item;
			}
		}

		public static Hashtable SessionGroup
		{
			get
			{
				// Returns null outside a request, so the Session* methods do nothing and return
				// null there.
				if (HttpContext.Current == null)
				{
					return null;
				}
				Hashtable group = (Hashtable)HttpContext.Current.Session["__CACHEGROUP"];
				if (group == null) 
				{
					group = new Hashtable();
					HttpContext.Current.Session["__CACHEGROUP"] = group;
				}
				return group;
			}
		}

		public static void SessionClear()
		{
			Hashtable group = SessionGroup;
			if (group == null) return;
			lock (group)
			{
				group.Clear();
			}
		}

		public static CacheItem SessionGet(string itemName)
		{
			Hashtable group = SessionGroup;
			if (group== null) return null;
			if (!group.Contains(itemName))
			{
				return null;
			}
			return (CacheItem)group[itemName];
		}

		public static CacheItem SessionSet(string itemName,CacheType type,object setting,object value)
		{
			Hashtable group = SessionGroup;
			if (group == null) return null;
			lock (group)
			{
				CacheItem item = null;
				if (!group.Contains(itemName))
				{
					item = new CacheItem(itemName, type, setting);
					group.Add(itemName, item);
				}
				item = (CacheItem)group[itemName];
				item.Value = value;
				return item;
			}
		}

		
	}
}
