/*
 * Holds the inspector list of toys and looks toys up by id. The first instance is kept as
 * Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ToysManager : MonoBehaviour {

	#region Singleton

	public static ToysManager Instance { get; private set; }
	private void Awake()
	{
		if (Instance != null)
		{
			return;
		}
		Instance = this;
	}
	#endregion

	[SerializeField]
	List<ToyItem> toys;
	public List<ToyItem> Toys
	{
		get { return toys; }
	}

	/// <summary>
	/// Null, empty and unknown ids give null. With duplicate ids, the first match in list order is
	/// returned.
	/// </summary>
	public ToyItem GetToyItemFromId(string toyId)
	{
		if (string.IsNullOrEmpty(toyId))
			return null;

		return toys.FirstOrDefault(x => x.ToyId == toyId);
	}
}
