/*
 * Sets a tk2dSprite once in Start: imagename + "iran" for Persian, imagename + "korea" for any
 * other language.
 */
using UnityEngine;

public class ChangeLanguageImageTK : MonoBehaviour {
	public string imagename;

	void Start () {
		if(DataBase.Instance.selectLanguage == TYPE_LANGUAGE.PERSIA) {
			GetComponent<tk2dSprite>().SetSprite(imagename + "iran");
		}else {
			GetComponent<tk2dSprite>().SetSprite(imagename + "korea");
		}
	}
}
