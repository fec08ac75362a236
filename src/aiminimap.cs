/*
 * Draws a minimap of the living soldiers on each side. Start collects the marker children under
 * root_char (player side) and root_aichar (AI side), hides them and parks player markers at x =
 * -130. Two coroutines then, every 0.2 s, hide all markers and show one per alive soldier,
 * positioned from that soldier's x and its aiY lane. Soldiers beyond the number of markers are not
 * drawn.
 */
using UnityEngine;
using System.Collections;

public class aiminimap : MonoBehaviour {

	public SolidierManager solidierMng;

	public Transform root_char;
	public Transform root_aichar;

	private Transform[] char_map;
	private GameObject[] objchar_map;
	private Transform[] charai_map;
	private GameObject[] objcharai_map;
	private Vector2[] pos;
	private Vector2[] posai;

	void Start () {
		char_map = new Transform[root_char.childCount];
		objchar_map = new GameObject[root_char.childCount];
		
		charai_map = new Transform[root_aichar.childCount];
		objcharai_map = new GameObject[root_aichar.childCount];

		pos = new Vector2[char_map.Length];
		posai = new Vector2[charai_map.Length];

		for(int i=0; i<char_map.Length; i++) {
			char_map[i] = root_char.transform.GetChild(i).gameObject.transform;
			objchar_map[i] = char_map[i].gameObject;
			
			objchar_map[i].SetActive(false);
		}

		for(int i=0; i<charai_map.Length; i++) {
			charai_map[i] = root_aichar.transform.GetChild(i).gameObject.transform;
			objcharai_map[i] = charai_map[i].gameObject;
			
			objcharai_map[i].SetActive(false);
		}

		for(int i=0; i<char_map.Length; i++) {
			char_map[i].localPosition = new Vector2(-130, char_map[i].localPosition.y);
			pos[i].x = -130;
		}

		StartCoroutine(mapchar());
		StartCoroutine(mapaichar());
	}

	public IEnumerator mapchar() {
		float[] posspeed = new float[char_map.Length];
		while(true) {

			for(int i=0; i<char_map.Length; i++) {
				objchar_map[i].SetActive(false);
			}

			for(int i=0; i<solidierMng.aliveSolidierList.Count; i++) {
				if(i >= objchar_map.Length) break;

				char_map[i].gameObject.SetActive(true);
				// This equals 260 * (x + 315) / 1830 - 115. It maps world x = -315 to -115 and x =
				// 1515 to 145.
				posspeed[i] = 260f / (1830 / (solidierMng.aliveSolidierList[i].transform.localPosition.x + 315))  - 115;
				pos[i].x = posspeed[i];
				// Lane aiY 0 maps to y = 9 and lane 2 maps to y = 0, 4.5 units per lane.
				pos[i].y = (2-solidierMng.aliveSolidierScriptList[i].aiY) * 4.5f;
				char_map[i].localPosition = pos[i];
			}
			yield return new WaitForSeconds(0.2f);
		}
	}

	public IEnumerator mapaichar() {
		float[] posspeed = new float[charai_map.Length];
		while(true) {
			for(int i=0; i<charai_map.Length; i++) {
				objcharai_map[i].SetActive(false);
			}
			for(int i=0; i<solidierMng.aialiveSolidierList.Count; i++) {
				if(i >= objcharai_map.Length) break;

				charai_map[i].gameObject.SetActive(true);
				// Same mapping as for the player side, but offset by -120, so world x = -315 gives
				// -120.
				posspeed[i] = 260f / (1830 / (solidierMng.aialiveSolidierList[i].transform.localPosition.x + 315))  - 120;
				posai[i].x = posspeed[i];
				posai[i].y = (2-solidierMng.aialiveSolidierScriptList[i].aiY) * 4.5f;
				charai_map[i].localPosition = posai[i];
			}
			yield return new WaitForSeconds(0.2f);
		}
	}
}
