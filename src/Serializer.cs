/*
 * Saves and restores the scene's savable objects as XML puzzle files. Saving collects every
 * BaseSavableWorldObject in the scene, stores each one's StoreData result in a WorldSaveData,
 * serializes it and writes it to the puzzle path. Loading is a coroutine: it parses the XML,
 * destroys every savable object that is not eWorldObject, waits a frame, and builds a table of
 * prefabs from Resources keyed by resource type. It then restores each saved entry, either onto an
 * existing eWorldObject object with the same UniqueID or onto a new prefab instance. Initialize
 * runs on the restored objects only after every entry has been handled.
 */
using System;

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;


public class Serializer : MonoBehaviour
{
	[ContextMenu("LoadWorldState test")]
	public void LoadWorldStateTest ()
	{
		// Reads the same file that GetPuzzlePath("Foo") would point to.
		StartCoroutine (HandleLoadByXML (File.ReadAllText (Application.dataPath + "/Core/Resources/Puzzles/XML/Foo.xml")));
	}


	[ContextMenu("SaveWorldState")]
	public void SaveWorldState()
	{
		SaveWorldState("NewPuzzle");
	}


	public void LoadWorldStateByXML(string xml)
	{
		StartCoroutine (HandleLoadByXML (xml));
	}


	public static void SaveWorldState(string puzzleName)
	{
		BaseSavableWorldObject[] savableWorldObjects = GameObject.FindObjectsOfType<BaseSavableWorldObject>();
		WorldSaveData saveData = new WorldSaveData();

		int numberOfSavableGOs = savableWorldObjects.Length;

		// The array has one slot per object found, so slots for skipped or failing objects stay
		// null; loading skips null entries.
		saveData.worldObjects = new RawSaveData[numberOfSavableGOs];

		for (int currentSavableGO = 0; currentSavableGO < numberOfSavableGOs; currentSavableGO++)
		{
			// Loading matches existing objects by UniqueID, so an object with -1 is left out of
			// the save.
			if (savableWorldObjects[currentSavableGO].UniqueID == -1)
			{
				Debug.LogWarning("SaveWorldState '" + puzzleName + "' Error: Encountered -1 UniqueID @" + savableWorldObjects[currentSavableGO].name);

				continue;
			}

			try
			{
				saveData.worldObjects[currentSavableGO] = savableWorldObjects[currentSavableGO].StoreData();
			}
			catch(Exception e)
			{
				Debug.LogError(e.Message + e.StackTrace, savableWorldObjects[currentSavableGO].gameObject);
			}
		}


        string xml = SerializeHelper.SerializeXML(saveData);

        Debug.Log(xml);

		string path = GetPuzzlePath(puzzleName);
		Debug.Log ("Path: " + path);

        SerializeHelper.WriteString(xml, path);
	}


	public static IEnumerator HandleLoadByXML(string xml)
	{
		if (string.IsNullOrEmpty(xml))
		{
			Debug.LogError ("HandleLoadByXML - Xml null or empty");
			yield break;
		}

		WorldSaveData saveData;

		try
		{
			saveData = SerializeHelper.DeserializeXML<WorldSaveData>(xml);
		}
		catch(Exception e)
		{
			Debug.LogError("HandleLoadByXML - Failed parsing XML: " + e.Message + e.StackTrace);
			yield break;
		}


		List<BaseSavableWorldObject> savableWorldObjects = new List<BaseSavableWorldObject>(GameObject.FindObjectsOfType<BaseSavableWorldObject>());

		// Walks backward so that RemoveAt does not shift the indices still to be visited.
		for (int currentSavableGO = savableWorldObjects.Count-1; currentSavableGO > -1; currentSavableGO--)
		{
			if (savableWorldObjects[currentSavableGO].resourceType != WorldObjectType.eWorldObject)
			{
				// Destroy is deferred and only allowed in play mode, so edit mode uses
				// DestroyImmediate.
				if (Application.isPlaying)
				{
					Destroy(savableWorldObjects[currentSavableGO].gameObject);
				}
				else
				{
					DestroyImmediate(savableWorldObjects[currentSavableGO].gameObject);
				}

				savableWorldObjects.RemoveAt(currentSavableGO);
			}
		}

		// Waits one frame so that objects destroyed with Destroy are gone before new instances are
		// created.
		yield return null;

		Dictionary<WorldObjectType, GameObject> table = new Dictionary<WorldObjectType, GameObject>();

		UnityEngine.Object[] resources = Resources.LoadAll("Prefabs/", typeof (GameObject));

		foreach (UnityEngine.Object o in resources)
		{
			if (o is GameObject)
			{
				BaseSavableWorldObject bsgo = (o as GameObject).GetComponent<BaseSavableWorldObject>();

				if (bsgo == null) continue;

				// The first prefab found for a resource type wins, and later ones are ignored.
				if (table.ContainsKey(bsgo.resourceType))
				{
					Debug.LogWarning ("HandleLoadByXML - Resource type '" + bsgo.resourceType+ "' already present! ...skipping...");
				}
				else
				{
					table.Add(bsgo.resourceType, o as GameObject);
				}
			}
		}

		List<BaseSavableWorldObject> newWorldObjects = new List<BaseSavableWorldObject>();

		if (saveData != null && saveData.worldObjects != null)
		{
			foreach (RawSaveData objectData in saveData.worldObjects)
			{
				if (objectData == null)
				{
					Debug.Log("objectData null! WTF!");
					continue;
				}

				// Saved eWorldObject entries are never instantiated; the object must already be in
				// the scene.
				if (objectData.resourceType == WorldObjectType.eWorldObject)
				{
					BaseSavableWorldObject bswo = savableWorldObjects.Find(delegate(BaseSavableWorldObject item)
					{
						return item.UniqueID == objectData.UniqueID;
					});
					
					if (bswo != null)
					{
						try
						{
							bswo.RestoreData(objectData);
						}
						catch(Exception e)
						{
							Debug.LogError("HandleLoadByXML - Error restoring data @" + objectData.resourceType + ", id: " + objectData.UniqueID + "\n" + e.Message + e.StackTrace);
						}

						
						// The object is added even if RestoreData threw, so Initialize still runs
						// on it.
						newWorldObjects.Add (bswo);
					}
					else
					{
						Debug.LogWarning ("HandleLoadByXML - UniqueID '" + objectData.UniqueID + "' not found! ...skipping...");
					}

					continue;
				}


				if (!table.ContainsKey(objectData.resourceType))
				{
					Debug.LogWarning("HandleLoadByXML - Resource type '" + objectData.resourceType + "' not found! ...skipping...");
					continue;
				}

				// Prefab instances are parented under the "SavableWorldObjects" storage transform.
				GameObject newInstance = Instantiate<GameObject>(table[objectData.resourceType]);
				newInstance.transform.parent = TransformHelper.GetStorageParent("SavableWorldObjects");
				BaseSavableWorldObject bsgo = newInstance.GetComponent<BaseSavableWorldObject>();

				try
				{
					bsgo.RestoreData(objectData);
				}
				catch(Exception e)
				{
					Debug.LogError(e.Message + e.StackTrace);
				}

				newWorldObjects.Add(bsgo);
			}
		}

		// Initialize is called in a second pass, after every entry has been restored.
		foreach (BaseSavableWorldObject newWorldObject in newWorldObjects)
		{
			newWorldObject.Initialize();
		}
	}


    
    /// <summary>
    /// Example: "NewPuzzle" becomes Application.dataPath +
    /// "/Core/Resources/Puzzles/XML/NewPuzzle.xml".
    /// </summary>
    public static string GetPuzzlePath(string puzzleName)
	{
		return Application.dataPath + "/Core/Resources/Puzzles/XML/" + puzzleName + ".xml";
	}



}
