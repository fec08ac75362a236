/*
 * Plays and controls game sound through a scene-persistent singleton that owns two child groups,
 * EffectSound and BgmSound. Play creates a temporary GameObject with an AudioSource for each
 * sound, names it after its clip number and parents it under a group. Stop, volume and mute calls
 * then act by walking that group's children. Volumes are loaded from PlayerPrefs in Awake and
 * saved by SetVolume, while mute flags are kept in fields and applied to new sounds. Voice clips
 * share the effect group along with its volume and mute.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class AudioManager : MonoBehaviour
{
	// 인스턴스 선언
	static AudioManager s_instance = null;

	public void SetPitch(float p){
		pitch = p;
	}

	/// <summary>
	/// On first access, finds an AudioManager in the scene and caches it; returns null if none
	/// exists.
	/// </summary>
	public static AudioManager Instance{
		get
		{
			if(null == s_instance){
				s_instance = FindObjectOfType(typeof(AudioManager)) as AudioManager;
			}
			return s_instance;
		}
	}


	float pitch = 1;
	//=================================매니저 시작=================================
	//-----------------------------리스트 드래그 영역-----------------------------
	public AudioList bgmlist;
	public AudioList effectlist;
	public AudioList voicelist;
	//-----------------------------상수-----------------------------
	int EFFECT = 0;
	int BGM= 1;
	//-----------------------------변수영역-----------------------------
	float effectsound = 1;
	float bgmsound = 1;
	bool bgmmute = false;
	bool effectmute = false;

	float nowVolume;
	float sound;

	/// <summary>
	/// Group roots set in Awake; every other method relies on both being assigned, so Awake must
	/// run first.
	/// </summary>
	GameObject[] childSound = new GameObject[2];

	/// <summary>
	/// Handles of coroutines that Play starts for chained clips, kept so AllStopDelayMusic can
	/// cancel them.
	/// </summary>
	List<Coroutine> delayList = new List<Coroutine>();

	//-----------------------------------------------------------------------------
	// Purpose: 런타임중 데이터 쿼리용->오브젝트->핸들링
	//-----------------------------------------------------------------------------
	public void Awake(){

		// Keeps the manager and its playing child sounds alive across scene loads.
		DontDestroyOnLoad(gameObject);

		// Both named children must exist under this object; if Find returns null, reading
		// gameObject throws.
		childSound[EFFECT] = transform.Find("EffectSound").gameObject;
		childSound[BGM] = transform.Find("BgmSound").gameObject;

		// The default of 1 applies when no volume has been saved yet.
		effectsound = PlayerPrefs.GetFloat("option_effectsound", 1);
		bgmsound = PlayerPrefs.GetFloat("option_bgmsound", 1);

	}

	//-----------------------------------------------------------------------------
	// Purpose: 런타임중 데이터 쿼리용->오브젝트->핸들링
	//-----------------------------------------------------------------------------
	public void StopSound(int name, string tag){

		// Destroys every child of the chosen group whose name equals the clip number, matching how
		// Play names its objects. Destroy is deferred to the end of the frame, so children keep
		// their indices while the loop runs.
		GameObject p_Obj = null;

		// Any tag other than "effect" or "voice" targets the BGM group here.
		switch(tag){
		case "effect":
		case "voice":
			p_Obj = childSound[EFFECT];
			break;
		default:
			p_Obj = childSound[BGM];
			break;
		}

		for(int i = 0; i < p_Obj.transform.childCount; i++){
			GameObject t_Obj;
			t_Obj = p_Obj.transform.GetChild(i).gameObject;

			// For example, name 15 matches every child named "15", including each overlapping
			// copy.
			if(t_Obj.name == name.ToString()){
				Destroy(t_Obj);
			}
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: 런타임중 데이터 쿼리용->오브젝트->핸들링
	//-----------------------------------------------------------------------------
	public void StopSound(string tag){
		
		GameObject p_Obj = null;

		// Only "effect" maps to the effect group here; every other tag, including "voice", clears
		// the BGM group.
		switch(tag){
		case "effect":
			p_Obj = childSound[EFFECT];
			break;
		default:
			p_Obj = childSound[BGM];
			break;
		}

		for(int i = 0; i < p_Obj.transform.childCount; i++){
			Destroy(p_Obj.transform.GetChild(i).gameObject);
		}
	}

	AudioSource setStartSound = null;
	//-----------------------------------------------------------------------------
	// Purpose: 런타임중 데이터 쿼리용->오브젝트->핸들링
	//-----------------------------------------------------------------------------
	public AudioSource SetVolumeStart(string tag, string name, float dirsound, float time){
		// Returns the AudioSource of the group child named name and caches it in setStartSound, or
		// returns null if no such child exists.
		setStartSound = null;

		GameObject p_Obj = null;

		switch(tag){
		case "effect":
			p_Obj = childSound[EFFECT];
			break;
		default:
			p_Obj = childSound[BGM];
			break;
		}

		Transform t_Trans = p_Obj.transform.Find(name);

		if(t_Trans != null){
			setStartSound = t_Trans.GetComponent<AudioSource>();
			return setStartSound;
		}else{
			return null;
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: 볼륨설정
	//-----------------------------------------------------------------------------
	public void SetVolume(string tag, float sound){

		// Stores the group's volume, persists it under its PlayerPrefs key, and applies it to
		// every source now playing in that group; sounds started later read the stored value in
		// Play. Any tag other than "effect" sets the BGM volume.
		GameObject p_Obj = null;

		switch(tag){
		case "effect":
			p_Obj = childSound[EFFECT];
			effectsound = (float)sound;
			PlayerPrefs.SetFloat("option_effectsound", (float)sound);
			break;
		default:
			p_Obj = childSound[BGM];
			bgmsound = (float)sound;
			PlayerPrefs.SetFloat("option_bgmsound", (float)sound);
			break;
		}

		for(int i = 0; i < p_Obj.transform.childCount; i++){
			p_Obj.transform.GetChild(i).GetComponent<AudioSource>().volume =  (float)sound;
		}

		// Writes preferences to disk now instead of waiting for the application to quit.
		PlayerPrefs.Save();
	}

	//-----------------------------------------------------------------------------
	// Purpose: 전체음소거
	//-----------------------------------------------------------------------------
	public void ZeroVolume(bool life){

		GameObject p_Obj = null;

		// Mutes or unmutes every current source in both groups without touching effectmute or
		// bgmmute, so sounds started afterwards still use the stored flags.
		for(int n = 0; n < 2; n++){
			switch(n){
			case 0:
				p_Obj = childSound[EFFECT];
				break;
			case 1:
				p_Obj = childSound[BGM];
				break;
			}
			
			for(int i = 0; i < p_Obj.transform.childCount; i++){
				p_Obj.transform.GetChild(i).GetComponent<AudioSource>().mute = life;
			}
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: 음소거함수
	//-----------------------------------------------------------------------------
	public void ZeroVolume(string type, bool life){

		// 효과음 배경음악 타입체크
		//-----------------------------
		GameObject p_Obj = null;
		//-----------------------------
		switch(type){
		// The flag is kept so later Play calls inherit it; tags other than "effect" and "bgm"
		// change nothing.
		case "effect":
			effectmute = life;
			p_Obj = childSound[EFFECT];

			for(int i = 0; i < p_Obj.transform.childCount; i++){
				p_Obj.transform.GetChild(i).GetComponent<AudioSource>().mute = effectmute;
			}
			break;
		case "bgm":
			p_Obj = childSound[BGM];
			
			bgmmute = life;
			for(int i = 0; i < p_Obj.transform.childCount; i++){
				p_Obj.transform.GetChild(i).GetComponent<AudioSource>().mute = bgmmute;
			}
			break;
		}
	}

	bool isPlaying;

	// 게임 사운드 재생
	public AudioSource Play(int clipnum, bool isLoop = false, string tag = "effect", int overlap = 1, int nextclip = -1, bool nextcliploop = false, float delay = 0){

		GameObject tempObj;
		Transform t_Trans;
		AudioSource t_AudioSource;

		// Stays false for unknown tags, so Play returns null without creating anything.
		isPlaying = false;

		switch(tag){
		case "bgm":
			// overlap caps concurrent copies of one clip: with overlap 1, playing clip 3 while an
			// object named "3" is found under the group returns null.
			if( Utility.FindChildGameObjects(childSound[BGM], clipnum.ToString()).Length < overlap ){
				isPlaying = true;
			}
			break;
		case "effect":
		case "voice":
			if( Utility.FindChildGameObjects(childSound[EFFECT], clipnum.ToString()).Length < overlap ){
			isPlaying = true;
			}
			break;
		}

		if(!isPlaying){
			return null;
		}
		// Naming the object after the clip number is what StopSound and the overlap check match
		// on.
		tempObj = new GameObject(clipnum.ToString());
		
		//======================컴포넌트간 상호변경보다 속도 보기 좋음
		
		t_Trans = tempObj.transform;
		
		t_Trans.position = Vector3.zero;
		
		tempObj.name = clipnum.ToString();
		
		t_AudioSource = tempObj.AddComponent<AudioSource>();
		//======================컴포넌트간 상호변경보다 속도 보기 좋음
		//======================리스트가 무엇인지에 따라 할당시켜줘야하므로 각각 분리
		switch(tag){
		case "bgm":
			// clipnum must be a valid index into the chosen list, or the List indexer throws.
			t_AudioSource.clip = bgmlist.clips[clipnum];
			t_Trans.parent = childSound[BGM].transform;
			t_AudioSource.volume = bgmsound;
			t_AudioSource.mute = bgmmute;
			break;
		case "effect":
			t_AudioSource.clip = effectlist.clips[clipnum];
			t_Trans.parent = childSound[EFFECT].transform;
			t_AudioSource.volume = effectsound;
			t_AudioSource.mute = effectmute;
			break;
		case "voice":
			t_AudioSource.clip = voicelist.clips[clipnum];
			t_Trans.parent = childSound[EFFECT].transform;	// 음성도 같이 사용
			t_AudioSource.volume = effectsound;
			t_AudioSource.mute = effectmute;
			break;
		}

		t_AudioSource.pitch = 1;
		t_AudioSource.Play();
		t_AudioSource.loop = isLoop;
		
		if(!isLoop){
			// One-shot sounds are destroyed after the clip's length; looping ones stay until
			// StopSound removes them.
			Destroy (tempObj, t_AudioSource.clip.length);
		}

		// Schedules nextclip to start after this clip's length, using the same tag; the handle
		// goes into delayList so it can be cancelled.
		if(nextclip != -1){
			delayList.Add(StartCoroutine(DelayStart(nextclip, nextcliploop, tag, t_AudioSource.clip.length)));
		}

		return t_AudioSource;
	}

	IEnumerator DelayStart(int clip, bool loop, string tag, float delay){
		yield return new WaitForSeconds(delay);
		// The chained Play uses the default overlap of 1 and no further chaining.
		Play (clip, loop, tag);
	}

	//-----------------------------------------------------------------------------
	// Purpose: 실행했던 Music 정지 / 이제 사운드 포함하여 딜레이 끊어버림
	//-----------------------------------------------------------------------------
	public void AllStopDelayMusic(){
		
		// Cancels every pending chained start; sounds already playing are left as they are.
		for(int i = 0; i < delayList.Count; i++){
			if(delayList[i] != null){
			StopCoroutine(delayList[i]);
			}
		}
		delayList.Clear();
	}
}
