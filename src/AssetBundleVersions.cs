/*
 * Keeps a fixed table of named bundle versions and looks entries up by name, returning the first
 * entry whose Name compares equal to the argument, or null when none does.
 */
using System;

public class AssetBundleVersions
{
    public static AssetBundleVersionsItem[] ListItems = new AssetBundleVersionsItem[]
    {
        new AssetBundleVersionsItem("ScMain-4x",3),
    };
    
    public static AssetBundleVersionsItem GetItem(string theName)
    {
        for (int i = 0; i < ListItems.Length; i++)
        {
            // Null slots are skipped, and a null theName never matches a non-null Name, so it
            // falls through to null.
            if (ListItems[i] != null &&
                ListItems[i].Name.CompareTo(theName) == 0)
            {
                return ListItems[i];
            }
        }
        
        return null;
    }
}

public class AssetBundleVersionsItem
{
    public string Name = string.Empty;
    public int Version = 1;
    
    public AssetBundleVersionsItem(string theName, int theVersion)
    {
        Name = theName;
        Version = theVersion;
    }
}
