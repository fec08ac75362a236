using System.Collections;
using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// Pans and pinch-zooms a tk2d camera over a map whose logical origin is m_mapCenter; positions
/// handled here are offsets from that center.
/// </summary>
public class FriendWorldDragCamera : MonoBehaviour
{
	public FriendMapManager menuMng;
	float allmove;
	#region value
	const int WIDTH_LOGIC_RESOLUTION = 1280;
	const int HEIGHT_LOGIC_RESOLUTION = 720;
	const float ZOOM_PADDING_MAX = 0.5f;	//zoomFactor 증가 시 보저 ㄴ장치
	const float ZOOM_PADDING_MIN = 0.1f;	//zoomFactor 감소 시 보정 장치
	/// <summary>
	/// Squared distance in screen pixels, compared without a square root: a touch must move more
	/// than 16 pixels from its start before it counts as a drag.
	/// </summary>
	const float THRESHOLD_DRAG = (16 * 16);
	const float DELAY_FOR_END_ZOOM = 0.2f;	// 줌 인-아웃 후 일정 시간 동안 캐릭터 드래그 금지
	// ------------- Map Info -----------------
	public float m_widthMap;			// 현재 보여지는 맵
	public float m_heightMap;
	public Vector2 m_mapCenter;
	public float m_maxZoomFactor;		//맵 안에서 최대 줌 인하여 deltaWidth-Height 정도의 화면이 보이게 함.
	public float m_minZoomFactor;		//맵 안에서 최대 줌 아웃하여 지정된 맵이 다 보이게 함.
	public float m_paddingScrollPixel;	// 드래그 해서 넘어갈 수 있는 영역(그 이상은 넘어가지 않음)
	public float m_paddingMaxZF;		// zoomFactor 증가 시 보저 ㄴ장치
	public float m_paddingMinZF;		// zoomFactor 감소 시 보정 장치
	public float m_sensibilityScrollMomentum0_1;	// swipe 운동에 대한 감쇠치(0 <~ x <~ 1]
	tk2dCamera m_tk2dC;
	float m_widthCamera;
	float m_heightCamera;
	bool m_isInited;
	bool m_isValidate;
	float m_logicRatio;
	float m_visibleMaxZoomFactor;		//zoomFactor 증가 시 보저 ㄴ장치 값이 포함된 최대값
	float m_visibleMinZoomFactor;		//zoomFactor 감소 시 보정 장치 값이 포함된 최소값
	float m_maxX;						//현재 zoomFactor에서의 x-pos 최대값
	float m_maxY;						//현재 zoomFactor에서의 y-pos 최대값
	float m_visibleMaxX;
	float m_visibleMaxY;
	float m_sensibilityScrollMomentum;
	// ------------- CheckPoint -------------------
	bool m_isTouching;			// 터치-아웃(드래그 포함) 이벤트가 발생하면 true(PC기준 = 마우스)
	bool m_isScrolling;			// 터치-아웃(드래그 포함) 중이면서 일정 길이 넘게 움직였을 때 true
	bool m_isAutoScrollingX;		// 타치-아웃 종료(=스윕)후 움직이는 동안 true;
	bool m_isAutoScrollingY;		// 타치-아웃 종료(=스윕)후 움직이는 동안 true;
	bool m_isAdjustingX;		// 자동으로 지정된 영역 안으로 조정할 때
	bool m_isAdjustingY;		// 자동으로 지정된 영역 안으로 조정할 때
	bool m_isZooming;			// pinch zoom 동작 중일 때 true
	bool m_isAutoZooming;
	// ------------- touch point -------------		
	Vector2 m_startPos;
	Vector2 m_offsetPos;
	Vector2 m_accumlatedDelta;
	#endregion

	#region in GUI check
	int m_originFingerId;
	Camera m_nguiCamera;
	int m_uiLayerMask;
	bool m_isOnGUI;
	bool noClickOtherObj;
	Ray ray;
	public Camera uicamera;
	public Camera worldcamera;

	Touch touchZero;
	Touch touchOne;
	Touch tt;

	Vector2 touchZeroPrevPos;
	Vector2 touchOnePrevPos;
	Vector2 viewPos0;
	Vector2 viewPos1;
	Vector2 viewPos0pre;
	Vector2 viewPos1pre;
	Vector2 avgPos;
	Vector2 wPos;
	Vector3 pos;
	Vector2 targetPos;

	bool isChangedPos;

	float xVelocity;
	float yVelocity;
	float deltaPosX;
	float deltaPosY;
	float currZF;
	bool isChangedX;
	bool isChangedY;

	float viewMag;
	float preViewMag;
	float viewMagDelta;

	Vector3 lerp1;
	Vector3 lerp2;
	public bool lerpLife;

	#endregion


	/// <summary>
	/// If minZF exceeds maxZF, the max is raised to match. The min zoom is then raised further if
	/// needed so the camera never shows past the padded map edges.
	/// </summary>
	public void ResetMapInfo( Vector2 mapCenter, float widthMap, float heightMap, float maxZF, float minZF, float paddingPix, float zoomPaddingMax, float zoomPaddingMin, float sensibilityScrollMomentum0_1 )
	{
		if( minZF > maxZF ) maxZF = minZF;
		if( !m_isInited ) Initialize();

		m_mapCenter = mapCenter;
		m_widthMap  = widthMap;
		m_heightMap = heightMap;
		m_paddingScrollPixel = paddingPix;
		m_maxZoomFactor = maxZF;
		m_minZoomFactor = minZF;
		m_paddingMaxZF = zoomPaddingMax;
		m_paddingMinZF = zoomPaddingMin;
		m_sensibilityScrollMomentum0_1 = sensibilityScrollMomentum0_1;

		// 최소 줌팩터 보정.
		float calibWidthZF  = m_widthCamera / ( m_widthMap  - m_paddingScrollPixel*2 );
		float calibHeightZF = m_heightCamera / ( m_heightMap - m_paddingScrollPixel*2 );
		float calibZF;

		if( calibWidthZF < calibHeightZF )	calibZF = calibHeightZF;
		else								calibZF = calibWidthZF;
		
		// m_minZoomFactor is only ever raised here, never lowered.
		if( calibZF > m_minZoomFactor ) m_minZoomFactor = calibZF;
		// Pinch may go into the padding bands, and the camera eases back to these visible limits
		// once zooming stops.
		m_visibleMaxZoomFactor = m_maxZoomFactor - m_paddingMaxZF;
		m_visibleMinZoomFactor = m_minZoomFactor + m_paddingMinZF;

		// Zero would make Log return negative infinity, so it is mapped to an effectively instant
		// stop instead. Otherwise 1 gives 1, and 0.5 gives about 3.06; smaller inputs damp the
		// fling faster.
		if( m_sensibilityScrollMomentum0_1 == 0f )
			m_sensibilityScrollMomentum = float.MaxValue;
		else
			m_sensibilityScrollMomentum = Mathf.Log( m_sensibilityScrollMomentum0_1, 1.4f ) * -1 + 1;

		// The bounds must be recomputed for the current zoom before the camera is recentred on the
		// map center.
		Reset_MinMaxXY();
		Vector3 v = GetLogicPos();
		SetLogicPos( new Vector3(0f,0f,v.z) );

		m_isValidate = true;
	}

	void Awake(){
		allmove = 0f;
		GameObject cameraRoot = GameObject.Find("Camera");
		if( cameraRoot )
		{
			m_nguiCamera = cameraRoot.GetComponentInChildren<Camera>();
			m_uiLayerMask = cameraRoot.layer;
		}
		bool isInvalid = false;

		// Any zero or negative size or zoom in the inspector values replaces the whole map setup
		// with built-in defaults.
		if( m_widthMap == 0f )	isInvalid = true;
		else if( m_heightMap == 0f )	isInvalid = true;
		else if( m_minZoomFactor <= 0f )	isInvalid = true;
		else if( m_maxZoomFactor <= 0f )	isInvalid = true;

		if( isInvalid )
		{
			m_widthMap = 2048;
			m_heightMap = 2048;
			m_minZoomFactor = 0.6f;
			m_maxZoomFactor = 2f;
			m_paddingScrollPixel = 100f;
			m_paddingMinZF = 0.05f;
			m_paddingMaxZF = 0.5f;
		}

		// Initialize must run before ResetMapInfo, because ResetMapInfo reads the camera size it
		// computes.
		Initialize();
		ResetMapInfo( m_mapCenter, m_widthMap, m_heightMap, m_maxZoomFactor, m_minZoomFactor, m_paddingScrollPixel, m_paddingMaxZF, m_paddingMinZF, m_sensibilityScrollMomentum0_1 );
	}
	// Use this for initialization
	void Start () {
		if( !m_isValidate ) ResetMapInfo( Vector2.zero, 2048, 2048, 2f, ZOOM_PADDING_MIN, ZOOM_PADDING_MIN, ZOOM_PADDING_MAX, 0.05f, 0.5f );
	}
	// Update is called once per frame
	void Update () 
	{
		if( !m_isValidate )	return;

		if( m_nguiCamera != null )
		{
			// A press that began on the UI layer blocks all camera input until the mouse button is
			// released.
			if( m_isOnGUI )
			{
				if( Input.GetMouseButtonUp(0) ) 	m_isOnGUI = false;
				return;
			}

			if( Input.GetMouseButtonDown(0) )
			{
				Vector2 viewPos = m_nguiCamera.ScreenToWorldPoint( Input.mousePosition );
				Vector3 fwd = transform.TransformDirection( Vector3.forward );
				if( Physics.Raycast( new Vector3( viewPos.x, viewPos.y, -100f ), fwd, 10000, 1<<m_uiLayerMask ) )
				{
					m_isOnGUI = true;
					return;
				}
			}
		}
		// --------------------------------  Zoom Camera
		if (Input.touchCount == 2 && !menuMng.panel_tuto.activeSelf && !lerpLife && !menuMng.worldCol.activeSelf) 
		{
			touchZero = Input.GetTouch (0);
			touchOne = Input.GetTouch (1);

			// 터치 포인터의 이전 위치를 찾습니다.
			touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

			// 이전 프레임과 현재 프레임의 뷰 포트상의 터치 위치를 찾습니다.
			viewPos0 = GetComponent<Camera>().ScreenToViewportPoint(touchZero.position);
			viewPos1 = GetComponent<Camera>().ScreenToViewportPoint(touchOne.position);
			viewPos0pre = GetComponent<Camera>().ScreenToViewportPoint(touchZeroPrevPos);
			viewPos1pre = GetComponent<Camera>().ScreenToViewportPoint(touchOnePrevPos);

			// 각 프레임에서 터치 포인트 간의 거리를 계산합니다.
			viewMag = (viewPos0 - viewPos1).magnitude;
			preViewMag = (viewPos0pre - viewPos1pre).magnitude;

			// 이전 프레임에서 현재 프레임까지 줌이 변화하는 양을 찾습니다.
			viewMagDelta = viewMag - preViewMag;
			avgPos = (touchZero.position+touchOne.position)*0.5f;
			wPos = GetComponent<Camera>().ScreenToWorldPoint(avgPos);

			// Each pinch frame restarts ZoomOver, so m_isZooming stays true until 0.2 s after the
			// last pinch frame.
			ZoomDeltaCamera(viewMagDelta * Time.deltaTime * 200f, wPos);
			m_isZooming = true;

			StopCoroutine ("ZoomOver");
			StartCoroutine ("ZoomOver");

		}

		if( Input.touchCount > 0 && !lerpLife && !menuMng.panel_tuto.activeSelf)
		{
			// check if originFinger is changed 
			// possible thing in that case = last origin finger release or last raycasted object which detects input event is disabled,
			// so that the finger of the number "N" becomes the "N-1" so the origin finger will be changed
			tt = Input.GetTouch(0);
			if( m_originFingerId != tt.fingerId )
			{
				// run begin touch event
				m_originFingerId = tt.fingerId;
				// When the tracked finger changes mid-touch, a new drag is started from its
				// position so the camera does not jump.
				if( tt.phase != TouchPhase.Began )	ClickBegin( tt.position );
			}

			if( tt.phase == TouchPhase.Began )	
			{
				// When the manager disallows dragging, this touch is flagged so its Move and End
				// phases are ignored as well.
				if( !menuMng.isDrag )
				{
					noClickOtherObj = true;
					return;
				}
				noClickOtherObj = false;
				// A touch on anything tagged UI or DontTouch, through either camera, is left to
				// that object instead of starting a drag.
				ray = uicamera.ScreenPointToRay (Input.mousePosition);
				RaycastHit[] hits = Physics.RaycastAll(ray);
				for (int i = 0; i < hits.Length; i++) {
					if (hits [i].collider.CompareTag ("UI") || hits[i].collider.CompareTag("DontTouch")) {
						noClickOtherObj = true;
						return;
					}
				}
				ray = worldcamera.ScreenPointToRay (Input.mousePosition);
				RaycastHit[] hits2 = Physics.RaycastAll(ray);
				for (int i = 0; i < hits2.Length; i++) {
					if (hits2 [i].collider.CompareTag ("UI") || hits2[i].collider.CompareTag("DontTouch")) {
						noClickOtherObj = true;
						return;
					}
				}
				if( !noClickOtherObj ) ClickBegin( tt.position );
			}
			else if( tt.phase == TouchPhase.Moved && !m_isZooming && !noClickOtherObj) 
			{
				if( !menuMng.isDrag )
				{
					noClickOtherObj = true;
					return;
				}

				ClickMove( tt.position );
			}
			else if( tt.phase == TouchPhase.Ended && !noClickOtherObj )	
			{
				ClickEnd( tt.position );
			}
		}

		// -------------------------------------------------------
		// Update Camera Position using momentum while scrolls or not working
		// ------------------------------------------------------
		// still scrolling or not
		// scrollMomentum을 변경하는 식으로 운동감쇠계수를 조절하여 운동의 시간을 튜닝 할 수 있음
		pos = GetLogicPos();
		targetPos = new Vector2( pos.x, pos.y );
		isChangedPos = false;

		if( m_isAutoScrollingX )
		{		
			xVelocity = m_accumlatedDelta.x;	// using swipe momentum
			if( xVelocity != 0)
			{
				// The fling velocity decays exponentially per frame, and snaps to zero once it
				// falls inside ±0.5.
				if( xVelocity > 0.5f || xVelocity < -0.5f ) m_accumlatedDelta.x = Mathf.Lerp( xVelocity, 0, Time.deltaTime * m_sensibilityScrollMomentum);
				else  m_accumlatedDelta.x = 0f;
				// Dividing by the zoom factor keeps the on-screen fling speed the same at any zoom
				// level.
				deltaPosX = m_accumlatedDelta.x /m_tk2dC.ZoomFactor;
				targetPos.x = pos.x - deltaPosX;
				// Hitting the hard edge kills the remaining momentum so the fling does not keep
				// pushing against it.
				if( targetPos.x <= -m_maxX || targetPos.x >= m_maxX ) m_accumlatedDelta.x = 0f;
				targetPos.x = Mathf.Clamp( targetPos.x, -m_maxX, m_maxX );
			}
			else
			{
				m_isAutoScrollingX = false;							
			}
			isChangedPos = true;
		}
		else if( !m_isTouching )
		{
			isChangedX = false;
			if( m_isAdjustingX )
			{		
				if( pos.x < -m_visibleMaxX )
				{
					// Eases 5×deltaTime of the remaining gap per frame back inside the padded
					// bound, then snaps when within 0.1 so the easing terminates.
					targetPos.x = Mathf.Lerp( pos.x, -m_visibleMaxX, Time.deltaTime*5f );
					if( targetPos.x+ZOOM_PADDING_MIN > -m_visibleMaxX )	targetPos.x = -m_visibleMaxX;
					isChangedX = true;
				}
				if( pos.x > m_visibleMaxX )
				{	
					targetPos.x = Mathf.Lerp( pos.x, m_visibleMaxX, Time.deltaTime*5f );				
					if( targetPos.x-ZOOM_PADDING_MIN < m_visibleMaxX ) 	targetPos.x = m_visibleMaxX;
					isChangedX = true;
				}
			}

			if( isChangedX )
			{
				isChangedPos = true;
			}
			else
			{				
				m_isAdjustingX = false;
			}
		}

		if( m_isAutoScrollingY )
		{		
			yVelocity = m_accumlatedDelta.y;	// using swipe momentum
			if( yVelocity != 0 )
			{
				if( yVelocity > 0.5f || yVelocity < -0.5f ) m_accumlatedDelta.y = Mathf.Lerp( yVelocity, 0, Time.deltaTime * m_sensibilityScrollMomentum);
				else  m_accumlatedDelta.y = 0f;
				deltaPosY = m_accumlatedDelta.y /m_tk2dC.ZoomFactor;
				targetPos.y = pos.y - deltaPosY;
				if( targetPos.y <= -m_maxY || targetPos.y >= m_maxY ) m_accumlatedDelta.y = 0f;
				targetPos.y = Mathf.Clamp( targetPos.y, -m_maxY, m_maxY );
			}
			else
			{
				m_isAutoScrollingY = false;							
			}
			isChangedPos = true;
		}
		else if( !m_isTouching )
		{
			isChangedY = false;
			if( m_isAdjustingY )
			{		
				if( pos.y < -m_visibleMaxY )
				{
					
					targetPos.y = Mathf.Lerp( pos.y, -m_visibleMaxY, Time.deltaTime*5f );
					if( targetPos.y+ZOOM_PADDING_MIN > -m_visibleMaxY ) targetPos.y = -m_visibleMaxY;
					isChangedY = true;
				}
				if( pos.y > m_visibleMaxY )
				{
					targetPos.y = Mathf.Lerp( pos.y, m_visibleMaxY, Time.deltaTime*5f );				
					if( targetPos.y-ZOOM_PADDING_MIN < m_visibleMaxY ) targetPos.y = m_visibleMaxY;
					isChangedY = true;
				}
			}

			if( isChangedY )
			{
				isChangedPos = true;
			}
			else
			{				
				m_isAdjustingY = false;
			}
		}

		if( isChangedPos )	SetLogicPos( new Vector3( targetPos.x, targetPos.y, pos.z ) );

		// -----------------------------------------------
		// update zoom
		// ------------------------------------------------
		if( !m_isZooming )
		{
			// 맵 보정을 위한 줌으로서 움직임에 따라 max zoom factor 내에서 change(affect) 될 수 있는 부분
			// if zoom value is in stayer at [min~max] padding, so that in this case, return to fit zoom value in [min~max]
			// 줌-인 후 마우스 포인터를 떼면 최대 배율에서 padding 바로 윗단계로 내려옴.

			if( m_tk2dC.ZoomFactor > m_visibleMaxZoomFactor )
			{
				currZF = m_tk2dC.ZoomFactor - Time.deltaTime*1f;
				if( currZF < m_visibleMaxZoomFactor ) currZF = m_visibleMaxZoomFactor;
				ZoomCamera(  currZF );
			}
			else if( m_tk2dC.ZoomFactor < m_visibleMinZoomFactor )
			{
				currZF = m_tk2dC.ZoomFactor + Time.deltaTime*0.3f;
				if( currZF > m_visibleMinZoomFactor ) currZF = m_visibleMinZoomFactor;
				ZoomCamera(  currZF );
			}
		}
	}	// void Update()

	void Initialize()
	{
		// 카메라 정보 초기화
		m_tk2dC = GetComponent<tk2dCamera>();
		m_tk2dC.nativeResolutionWidth = WIDTH_LOGIC_RESOLUTION; 
		m_tk2dC.nativeResolutionHeight = HEIGHT_LOGIC_RESOLUTION;
		float nowScreenWidth = GetComponent<Camera>().pixelWidth;
		float nowScreenHeight = GetComponent<Camera>().pixelHeight;
		float logicalWidth = m_tk2dC.nativeResolutionWidth;
		float logicalHeight = m_tk2dC.nativeResolutionHeight;
		float logicalRatio = logicalWidth / logicalHeight;
		float nowRatio = nowScreenWidth / nowScreenHeight;

		// The logical height stays 720 on wider screens, and the logical width stays 1280 on
		// narrower ones. For example, on a 2:1 screen the camera is 1440×720.
		if( logicalRatio < nowRatio )
		{
			m_widthCamera = logicalHeight * nowRatio;
			m_heightCamera = logicalHeight;
		}
		else if( logicalRatio > nowRatio )
		{
			m_heightCamera = logicalWidth * ( nowScreenHeight / nowScreenWidth ) ;
			m_widthCamera = logicalWidth;
		}
		else
		{
			m_widthCamera = logicalWidth;
			m_heightCamera = logicalHeight;
		}
		
		m_isInited            = true;
		m_isValidate		  = false;
		m_isTouching          = false;
		m_isZooming 		  = false;
		m_isScrolling         = false;
		m_isAutoScrollingX    = false;
		m_isAutoScrollingY    = false;
		m_isAdjustingX		  = false;
		m_isAdjustingY		  = false;
		// Converts screen-pixel drag deltas into logical units.
		m_logicRatio 		  = m_widthCamera / nowScreenWidth;
	}

	void Reset_XY(float zf)
	{
		// 줌에 따른 카메라의 x, y 허용 범위를 계산함.
		m_maxX = ( m_widthMap - (m_widthCamera/zf) ) * 0.5f;
		m_maxY = ( m_heightMap - (m_heightCamera/zf) ) * 0.5f;
		m_visibleMaxX = ( m_widthMap - m_paddingScrollPixel*2 - (m_widthCamera/zf) ) * 0.5f;
		m_visibleMaxX = Mathf.Round( m_visibleMaxX );
		m_visibleMaxY = ( m_heightMap - m_paddingScrollPixel*2 - (m_heightCamera/zf) ) * 0.5f;
		m_visibleMaxY = Mathf.Round( m_visibleMaxY );
	}
	void Reset_MinMaxXY()
	{
		//현재 줌팩터에 따른 min-max xy를 계산하고 카메라를 cliping함
		float zf = m_tk2dC.ZoomFactor;
		Reset_XY(zf);
		Vector3 pos = GetLogicPos();
		pos.x = Mathf.Clamp( pos.x, -m_maxX, m_maxX );
		pos.y = Mathf.Clamp( pos.y, -m_maxY, m_maxY );
		SetLogicPos( pos );
	}

	//	카메라 위치를 원하는 이나 좌표로 배치함
	void SetLogicPos( Vector3 newPos )
	{
		transform.position = new Vector3( newPos.x+ m_mapCenter.x, newPos.y + m_mapCenter.y, newPos.z );
	}
	Vector3 GetLogicPos()
	{
		Vector3 rPos = transform.position;
		return new Vector3( rPos.x - m_mapCenter.x, rPos.y - m_mapCenter.y, rPos.z );
	}
		
	IEnumerator ZoomOver(){
		yield return new WaitForSeconds(DELAY_FOR_END_ZOOM);
		m_isZooming = false;
		m_isAdjustingX = true;
		m_isAdjustingY = true;
	}
	public void SetPos(Vector2 pos){
		transform.position = pos;
	}
	/// <summary>
	/// Steps 15% of the remaining distance every 0.02 s and snaps once within 5 units. While
	/// lerpLife is true, touch input is ignored.
	/// </summary>
	public IEnumerator LerpMove(Vector2 pos)
	{
		lerp1 = transform.localPosition;
		lerp2 = new Vector3(pos.x, pos.y, lerp1.z);
		lerpLife = true;

		while(lerpLife)
		{
			lerp1.x = Mathf.Lerp(lerp1.x, lerp2.x, 0.15f);
			lerp1.y = Mathf.Lerp(lerp1.y, lerp2.y, 0.15f);
			transform.localPosition = lerp1;
			if(Vector3.Distance(lerp1,lerp2) < 5)
			{
				transform.localPosition = lerp2;
				lerpLife = false;
			}
			yield return new WaitForSeconds(0.02f);
		}
	}
	#region MouseTouch
	void ClickBegin( Vector2 inputVec )
	{
		if( menuMng.panel_tuto.activeSelf)return;
		if( lerpLife ) return;
		m_isTouching = true;
		m_isScrolling = false;
		m_isAutoScrollingX = false;
		m_isAutoScrollingY = false;
		m_isAdjustingX = false;
		m_isAdjustingY = false;
		m_startPos = inputVec;
		m_offsetPos = inputVec;
		ScrollCamera_Start();
		allmove = 0f;
		menuMng.worldDrag = false;
	}
	void ClickMove( Vector2 inputVec )
	{
		if( lerpLife ) return;

		if( m_isScrolling )
		{
			// More than 20 pixels of total movement flags this touch as a drag for the manager.
			allmove += Mathf.Abs(Vector3.Distance(inputVec,m_offsetPos));
			if(allmove > 20f)menuMng.worldDrag = true;
			Vector2 deltaVec = new Vector2( inputVec.x - m_offsetPos.x, inputVec.y - m_offsetPos.y );
			m_offsetPos = inputVec;
			ScrollCamera_Move( deltaVec, m_tk2dC.ZoomFactor );
		}
		else
		{
			float dist = (m_startPos.x - inputVec.x) * (m_startPos.x - inputVec.x) + (m_startPos.y - inputVec.y) * (m_startPos.y - inputVec.y);

			if( dist > THRESHOLD_DRAG )
			{
				// 시작 위치 대비 일반 적인 instant 값에 대해서는 한번만 실행 하여줌
				// 드래그를 한 경우욕 true로 적용함.
				m_offsetPos = inputVec;
				m_isScrolling = true;
			}
		}
	}
	void ClickEnd( Vector2 inputVec )
	{
		// 드래그 이벤트를 최종 위치에서 한번더 실행
		// vector가 완전히 없어지게되는 경우를 방지
		if( lerpLife ) return;

		if( !m_isZooming )
		{
			float dist = (m_startPos.x - inputVec.x) * (m_startPos.x - inputVec.x) + (m_startPos.y - inputVec.y) * (m_startPos.y - inputVec.y);

			if( dist > THRESHOLD_DRAG )
			{
				// The final segment is applied so that a quick release still moves the camera and
				// feeds the momentum.
				Vector2 deltaVec = new Vector2( inputVec.x - m_offsetPos.x, inputVec.y - m_offsetPos.y );
				ScrollCamera_Move( deltaVec, m_tk2dC.ZoomFactor );
			}
		}
		menuMng.worldDrag = false;
		ScrollCamera_End();
		m_isTouching = false;
		m_isZooming = false;
		m_isScrolling = false;
		m_isAdjustingX = true;
		m_isAdjustingY = true;
	}
	void ScrollCamera_Start()
	{
		m_isZooming = false;		// 	터치 다운(Begin) 이벤트는 드래그 이벤트 이면서 줌 이벤트가 될 수 없음.
		m_isAutoScrollingX = false;	// 	오토-스크롤 move 는 드래그 이면서 줌-오토스크롤무브
		m_isAutoScrollingY = false;	// 	오토-스크롤 move 는 드래그 이면서 줌-오토스크롤무브
		m_accumlatedDelta = Vector2.zero;
	}
	void ScrollCamera_Move( Vector2 delta, float currZF )
	{
		// instant 값에 대하여 드래그
		Vector2 deltaPos = delta / currZF * m_logicRatio;
		Vector3 pos = GetLogicPos();
		Vector2 targetPos = new Vector2( pos.x - deltaPos.x, pos.y - deltaPos.y ) ; 

		targetPos.x = Mathf.Clamp( targetPos.x, -m_maxX, m_maxX );
		targetPos.y = Mathf.Clamp( targetPos.y, -m_maxY, m_maxY );
		SetLogicPos( new Vector3( targetPos.x, targetPos.y, pos.z ) );

		// Averages the new delta with the previous momentum, giving recent moves half the weight.
		m_accumlatedDelta =  ( ( delta*50 + m_accumlatedDelta*50) / 100 );
	}
	void ScrollCamera_End()
	{
		//몸 체중의 운동량을 이용한 팅기는 오토 스크롤을 실행
		m_isAutoScrollingX = true;
		m_isAutoScrollingY = true;

		if( m_isZooming )
		{
			m_isZooming = false;
		}
	}
	public void ZoomCamera( float zf )
	{
		float zoom = Mathf.Clamp(zf, m_minZoomFactor, m_maxZoomFactor );
		m_tk2dC.ZoomFactor = zoom;
		Reset_MinMaxXY();
	}
	public void ZoomDeltaCamera( float deltazf, Vector2 worldPos )
	{
		m_isAdjustingX = false;
		m_isAdjustingY = false;
		Vector2 pinchPos = worldPos - m_mapCenter;
		Vector3 pos = GetLogicPos();
		// The offset from the pinch point is scaled by oldzf/zoom, which keeps the world point
		// under the fingers fixed.
		float oldPosX = pos.x - pinchPos.x;
		float oldPosY = pos.y - pinchPos.y;
		float oldzf = m_tk2dC.ZoomFactor;
		float zoom = Mathf.Clamp(oldzf + deltazf, m_minZoomFactor, m_maxZoomFactor );
		// 반대로 시점이 이동한 해당 값만큼 보정함
		float newPosX = oldPosX * (oldzf/zoom);
		float newPosY = oldPosY * (oldzf/zoom);

		// The bounds for the new zoom must be set before the move is clamped. The map-unit delta is
		// scaled by the new zoom and the inverse screen ratio, which cancels the scaling applied
		// inside ScrollCamera_Move.
		Reset_XY(zoom);
		ScrollCamera_Move( new Vector2( oldPosX-newPosX, oldPosY-newPosY) * zoom / m_logicRatio, zoom);

		m_tk2dC.ZoomFactor = zoom;
		// Zooming leaves no fling momentum behind.
		m_accumlatedDelta = Vector2.zero;
	}
	#endregion	// mouse touch

	#region Test GUI
	void ResetMapWidth( float value )
	{
		ResetMapInfo( m_mapCenter, value, m_heightMap, m_maxZoomFactor, m_minZoomFactor, m_paddingScrollPixel, m_paddingMaxZF, m_paddingMinZF,  m_sensibilityScrollMomentum0_1 );
	}
	void ResetMapHeight( float value )
	{
		ResetMapInfo( m_mapCenter, m_widthMap, value, m_maxZoomFactor, m_minZoomFactor, m_paddingScrollPixel, m_paddingMaxZF, m_paddingMinZF,  m_sensibilityScrollMomentum0_1 );
	}
	void ResetMaxZF( float value )
	{
		ResetMapInfo( m_mapCenter, m_widthMap, m_heightMap, value, m_minZoomFactor, m_paddingScrollPixel, m_paddingMaxZF, m_paddingMinZF,  m_sensibilityScrollMomentum0_1 );
	}
	void ResetMinZF( float value )
	{
		ResetMapInfo( m_mapCenter, m_widthMap, m_heightMap, m_maxZoomFactor, value, m_paddingScrollPixel, m_paddingMaxZF, m_paddingMinZF,  m_sensibilityScrollMomentum0_1 );
	}
	void ResetPaddingScrollPix( float value )
	{
		ResetMapInfo( m_mapCenter, m_widthMap, m_heightMap, m_maxZoomFactor, m_minZoomFactor, value, m_paddingMaxZF, m_paddingMinZF, m_sensibilityScrollMomentum0_1 );
	}
	void ResetPaddingMaxZF( float value )
	{
		ResetMapInfo( m_mapCenter, m_widthMap, m_heightMap, m_maxZoomFactor, m_minZoomFactor, m_paddingScrollPixel, value, m_paddingMinZF, m_sensibilityScrollMomentum0_1 );
	}
	void ResetPaddingMinZF( float value )
	{
		ResetMapInfo( m_mapCenter, m_widthMap, m_heightMap, m_maxZoomFactor, m_minZoomFactor, m_paddingScrollPixel, m_paddingMaxZF, value, m_sensibilityScrollMomentum0_1 );
	}
	void ResetSensibility( float value )
	{
		ResetMapInfo( m_mapCenter, m_widthMap, m_heightMap, m_maxZoomFactor, m_minZoomFactor, m_paddingScrollPixel, m_paddingMaxZF, m_paddingMinZF, value );
	}
	#endregion
}
