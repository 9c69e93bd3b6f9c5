/*
 * Keeps pooled instances of one prefab in two lists. Take reuses the last inactive entry or
 * instantiates the prefab, and either Return overload moves an entry back to the inactive list.
 * Neither call changes whether the GameObject is active, so the caller must do that. Removal swaps
 * with the last element, so list order is not kept.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ATB_FOXPool <T> where T : MonoBehaviour
{
	[Header("LINKS")]

	public T prefab;
	public List <T> activeS;
	public List <T> inactiveS;

	public T Take ()
	{
		T data;

		if (inactiveS.Count > 0)
		{
			// Popping from the end avoids shifting the list.
			int t = inactiveS.Count - 1;
			data = inactiveS [t];
			inactiveS.RemoveAt (t);
		}
		else
		{
			data = MonoBehaviour.Instantiate (prefab);
		}

		activeS.Add (data);

		return data;
	}

	/// <summary>
	/// _removeID must be the entry's index in activeS; passing it skips the IndexOf search.
	/// </summary>
	public void Return (T _data, int _removeID)
	{
		inactiveS.Add (_data);

		ImprovedRemoveAt (activeS, _removeID);
	}

	public void Return (T _data)
	{
		int removeID = activeS.IndexOf (_data);

		if (removeID == -1)
		{
			FOX.Error ("NO INDEX FOUND RETURNING DATA: " + _data.name, Color.red);
			return;
		}

		inactiveS.Add (_data);

		ImprovedRemoveAt (activeS, removeID);
	}

	/// <summary>
	/// Copies the last element into the slot and drops the tail, so removing index 1 from [A,B,C,D]
	/// gives [A,D,C].
	/// </summary>
	public void ImprovedRemoveAt (List <T> _list, int _removeID)
	{
		int t = _list.Count - 1;

		if (_removeID == t)
		{
			_list.RemoveAt (t);
		}
		else
		{
			_list [_removeID] = _list [t];
			_list.RemoveAt (t);
		}
	}

	public void Cleanup ()
	{
		// Walking backward means any element swapped in has already been checked, so no destroyed
		// entry is skipped.
		for (int t = activeS.Count - 1; t > -1; t--)
		{
			if (activeS [t] == null)
			{
				ImprovedRemoveAt (activeS, t);
			}
		}

		for (int t = inactiveS.Count - 1; t > -1; t--)
		{
			if (inactiveS [t] == null)
			{
				ImprovedRemoveAt (inactiveS, t);
			}
		}
	}

	public void Empty (bool _isTrimExcess = false)
	{
		for (int t = activeS.Count - 1; t > -1; t--)
		{
			if (activeS [t] != null)
			{
				Object.Destroy (activeS [t].gameObject);
			}
		}

		for (int t = inactiveS.Count - 1; t > -1; t--)
		{
			if (inactiveS [t] != null)
			{
				Object.Destroy (inactiveS [t].gameObject);
			}
		}

		activeS.Clear ();
		inactiveS.Clear ();

		if (_isTrimExcess == true)
		{
			activeS.TrimExcess ();
			inactiveS.TrimExcess ();
		}
	}

	public void LogDebug (string _header)
	{
		T[] actives = GameObject.FindObjectsByType <T> (FindObjectsSortMode.None);
		T[] all = GameObject.FindObjectsByType <T> (FindObjectsInactive.Include, FindObjectsSortMode.None);

		FOX.Log (_header + string.Format (" | {0}/{1} ACTIVES: {2} INACTIVES: {3}", actives.Length, all.Length, activeS.Count, inactiveS.Count), Color.yellow);
	}
}
