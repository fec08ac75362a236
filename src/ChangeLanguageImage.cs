/*
 * In Start, uses sprite imagename + "iran" for Persian, otherwise imagename + "korea" (always
 * "korea" when isKorea is set), then makes it pixel-perfect and scales it uniformly by scale.
 */
using UnityEngine;

public class ChangeLanguageImage : MonoBehaviour {
	public string	imagename;
	public float	scale;
	public bool		isKorea;

	void Start () {
		if(!isKorea) {
			if(DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA) {
				GetComponent<UISprite>().spriteName = imagename + "iran";
			}else {
				GetComponent<UISprite>().spriteName = imagename + "korea";
			}
		}else {
				GetComponent<UISprite>().spriteName = imagename + "korea";
		}
		GetComponent<UISprite>().MakePixelPerfect();
		transform.localScale = Vector3.one * scale;
	}
}
