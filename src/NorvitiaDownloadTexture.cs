/*
 * Downloads an image from url and turns it into this object's tk2d sprite, retrying once after 0.2
 * seconds on error. isDone becomes true only after a download without error. The texture is
 * destroyed along with the component.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(tk2dSpriteFromTexture))]
public class NorvitiaDownloadTexture : MonoBehaviour
{
	public string url = string.Empty;
	private bool _isDone = false;

	public bool isDone
	{
		get
		{
			return _isDone;
		}
	}
	
	public void DownloadTexture()
	{
		StartCoroutine(DownloadTexture2(1));
	}
	
	IEnumerator DownloadTexture2(int retryCounter)
	{
		_isDone = false;
		WWW www = new WWW(url.Trim());
		yield return www;
		if (www.error == null)
		{
			mTex = www.texture;
			if (mTex != null)
			{
				tk2dSpriteFromTexture sprite = GetComponent<tk2dSpriteFromTexture>();
				sprite.Create(sprite.spriteCollectionSize, mTex, sprite.anchor);
			}
		}
		else
		{
			// retryCounter starts at 1, so exactly one retry runs and a second failure is only
			// logged.
			if (retryCounter < 2)
			{
				Globals.Log("Retrying image download");
				yield return new WaitForSeconds(0.2f);
				retryCounter++;
				StartCoroutine(DownloadTexture2(retryCounter));
			}
			else
			{
				Globals.Log("Error downloading image: " + url + ". Message: " + www.error);
			}
			www.Dispose();
			yield break;
		}
		www.Dispose();
		_isDone = true;
	}
	
	private Texture2D mTex;
		
	private void OnDestroy()
	{
		if (mTex != null)
		{
			Destroy(mTex);
		}
	}
}
