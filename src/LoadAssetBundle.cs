/*
 * Runs a cached bundle download in a coroutine; GetWww can return the WWW at once because
 * StartCoroutine runs WwwLoad synchronously up to its first yield.
 */
using UnityEngine;
using System.Collections;

public class LoadAssetBundle : MonoBehaviour
{
    public WWW download;
    public string thePath = string.Empty;

    public WWW GetWww(string path)
    {
        thePath = path;
        StartCoroutine(WwwLoad());
        return download;
    }

    IEnumerator WwwLoad()
    {
        download = WWW.LoadFromCacheOrDownload(thePath, 1);
        yield return download;
    }
}
