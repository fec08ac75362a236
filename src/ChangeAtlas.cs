/*
 * In Awake, replaces the UISprite's atlas with the Resources prefab named atlasname, an underscore
 * and the upper-cased language name.
 */
using UnityEngine;

public class ChangeAtlas : MonoBehaviour {
	public string	atlasname;

	void Awake() {
		UIAtlas atlas;
		atlas = (Resources.Load("Atlas/UIAtlas/" + atlasname + "_" + DataBase.Instance.GetXMLStringLanguageName().ToUpper()) as GameObject).GetComponent<UIAtlas>();
		GetComponent<UISprite>().atlas = atlas;
	}
}
