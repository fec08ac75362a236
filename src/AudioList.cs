/*
 * Holds an inspector-assigned list of AudioClips, which AudioManager indexes by clip number.
 */
using System.Collections.Generic;
using UnityEngine;
//-----------------------------------------------------------------------------
// Purpose: 게임에 사용되는 클립의 리스트
//-----------------------------------------------------------------------------
public class AudioList : MonoBehaviour{
	public List<AudioClip> clips = new List<AudioClip>();
}
