/*
 * Keeps the local save in step with iCloud, but only where HasBelowMountainLion is false. Start
 * asks for a sync, and OnEnable and OnDisable add and remove the same three handlers as a pair.
 * When the key-value store changes, the cloud copy of the save is written to PlayerPrefs. It is
 * then loaded at once in the main scene, or flagged through ScheduledCloudLoad so it loads later
 * elsewhere.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// iCloud support.
/// </summary>
public class NorvitiaiCloudEvents : MonoBehaviour
{
	private void Start()
	{
        if (!Globals.HasBelowMountainLion())
        {
            iCloudBinding.synchronize();
        }
	}

	private void OnEnable()
	{
        if (!Globals.HasBelowMountainLion())
        {
            // listen for iCloud events
            iCloudManager.keyValueStoreDidChangeEvent += keyValueStoreDidChangeEvent;
            iCloudManager.entitlementsMissingEvent += entitlementsMissingEvent;
            iCloudManager.documentStoreUpdatedEvent += documentStoreUpdatedEvent;
        }
	}


	private void OnDisable()
	{
        if (!Globals.HasBelowMountainLion())
        {
            iCloudManager.keyValueStoreDidChangeEvent -= keyValueStoreDidChangeEvent;
            iCloudManager.entitlementsMissingEvent -= entitlementsMissingEvent;
            iCloudManager.documentStoreUpdatedEvent -= documentStoreUpdatedEvent;
        }
	}

	/// <summary>
	/// Copies the cloud save into the local preferences and reloads it when keys change.
	/// </summary>
	/// <param name="keys">Keys.</param>
	private void keyValueStoreDidChangeEvent(List<object> keys)
	{
		Debug.Log("keyValueStoreDidChangeEvent.");

        string saveIdentifier = "c.save";
		
        // The cloud value is copied under the same key and overwrites the local save before any
        // load reads it.
        PlayerPrefs.SetString (saveIdentifier, P31Prefs.getString(saveIdentifier));
        
        if (Application.loadedLevelName == Globals.SCENE_MAIN)
        {
            Globals.TheSavegame.Load(true);
        }
        else
        {
            Globals.ScheduledCloudLoad = true;
        }
        
        // The "CLOUD SYNCED" popup appears only in the main scene with SceneMain.Instance set, and
        // is skipped once when FirstCloudSync is true, which also clears that flag.
        if (Application.loadedLevelName == Globals.SCENE_MAIN && SceneMain.Instance != null)
        {
            if (Globals.TheOptions != null && Globals.TheOptions.FirstCloudSync == true)
            {
                Globals.TheOptions.FirstCloudSync = false;
            }
            else
            {
                SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("CLOUD SYNCED"), "check", false, false);
            }
        }
	}

	private void ubiquityIdentityDidChangeEvent()
	{
		Debug.Log("ubiquityIdentityDidChangeEvent");
	}

	private void entitlementsMissingEvent()
	{
		Debug.Log("entitlementsMissingEvent");
	}

    private void documentStoreUpdatedEvent(List<iCloudManager.iCloudDocument> files)
    {
    }
}
