/*
 * Keeps the locations, their prices and which ones the player owns, all indexed alike. Awake
 * applies the built-in prices and then reads ownership from PlayerPrefs. ParseLocationsPriceSetup
 * can later apply another price table, and after that the built-in prices are no longer applied.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class Location {
	public string name;
	public int price;
	public GameObject arena;
}

public class LocationsManager : MonoBehaviour {

	private static LocationsManager _instance;

	public Location[] locations;
	public bool[] ownedLocations;
	public int displayedLocation;
	public int selectedLocation;

	bool onlineLocationsSetupLoaded;

	LocationsPriceSetup[] defaultLocationsPriceSetup = new LocationsPriceSetup[]
	{
		new LocationsPriceSetup( "Beach", 0),
		new LocationsPriceSetup( "Dojo", 500),
		new LocationsPriceSetup( "Temple", 1000),
		new LocationsPriceSetup( "Arena", 1500)
	};

	public static LocationsManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<LocationsManager> ();
			}
			return _instance;
		}
	}

	void Awake() {
		ParseLocationsPriceSetup (defaultLocationsPriceSetup);
		// Location 0 is always owned; the others when "Location_<i>_owned" is 1.
		ownedLocations = new bool[locations.Length];
		for (int i = 0; i < locations.Length; i++)
			ownedLocations[i] = i == 0 || PlayerPrefs.GetInt ("Location_" + i.ToString() + "_owned", 0) == 1;
	}

	public void ParseLocationsPriceSetup(LocationsPriceSetup[] source) {
		if ((source == defaultLocationsPriceSetup) && onlineLocationsSetupLoaded) return;
		foreach (Location location in locations)
		{
			// First throws InvalidOperationException when the table has no entry with a location's
			// name, and the locations updated before that keep their new prices.
			location.price = source.First (p => p.name == location.name).price;
		}

		if (source != defaultLocationsPriceSetup) onlineLocationsSetupLoaded = true;
	}

	public void SwitchToDisplayed() {
		for (int i = 0; i < locations.Length; i++) {
			// Only the arena at displayedLocation is active; an index outside the array leaves
			// every arena hidden.
			locations[i].arena.SetActive (i == displayedLocation);
		}
	}

	public void OwnDisplayed() {
		ownedLocations[displayedLocation] = true;
		PlayerPrefs.SetInt ("Location_" + displayedLocation.ToString() + "_owned", 1);
		PlayerPrefs.Save ();
	}
}
