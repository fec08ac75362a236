using UnityEngine;
using System.Collections;

/// <summary>
/// Drag, pinch-zoom and momentum camera for a map centred on m_mapCenter, using logic coordinates
/// where (0,0) is the map centre.
/// </summary>
public class WorldDragCamera : MonoBehaviour
{
    public	MenuManager			menuMng;

    private const int       WIDTH_LOGIC_RESOLUTION = 1280;
    private const int       HEIGHT_LOGIC_RESOLUTION = 720;
    private const float     ZOOM_PADDING_MAX = 0.5f;
    private const float     ZOOM_PADDING_MIN = 0.1f;
    /// <summary>
    /// The value is squared, so a drag starts only after the finger moves more than 16 pixels.
    /// </summary>
    private const float     THRESHOLD_DRAG = 256f;         // 드래그 시작 허용한계 (거리의 제곱)
    private const float     DELAY_FOR_END_ZOOM = 0.2f;     // 확대/축소 종료 지연시간
    
    #region EDITTOR 
    // 수식어 : EDITTOR - Inspector창에 보이도록 하는 변수
    // 수식어 : prop - 프로퍼티 변수

    [Header("현재 맵 정보")]
    public float            m_widthMap;
    public float            m_heightMap;
    public Vector2          m_mapCenter;

    [Space(5f)]
    [Header("카메라 줌 비율")]
    public float            m_maxZoomFactor;            // 카메라 최대 줌 비율
    public float            m_minZoomFactor;            // 카메라 최소 줌 비율

    [Space(5f)]
    [Header("카메라 보정")]
    public float            m_paddingScrollPixel;       // 이동 제한 영역
    public float            m_paddingMaxZF;             // (최대줌)보정상수
    public float            m_paddingMinZF;             // (최소줌)보정상수

    [Space(5f)]
    [Header("카메라 스크롤액션 감도")]
    public float            m_sensibilityScrollMomentum0_1;     // 카메라 관성감도 - 0~1범위에서 높을수록 감속속도가 빨라짐(0.5추천)
    #endregion

    private tk2dCamera      m_tk2dC;                // tk2D카메라컴포넌트 (tk2dCamera.ResolutionOverride으로 왜곡문제를 방지하기위해 사용함)

    // 카메라크기 정보
    private float           m_widthCamera;          // 월드 상의 X축 카메라 크기
    private float           m_heightCamera;         // 월드 상의 Y축 카메라 크기

    // 화면 및 조작에 대한 On/Off 설정
    private bool            m_isInited;             // 초기화 되었는지 여부    
    private bool            m_isValidate;           // 값 유효성 체크여부
    private bool            m_isTouching;           // 현재 시작터치가 일어났는지 여부
    private bool            m_isZooming;            // 확대/축소 상태인지 여부 (터치, 마우스휠)
    private bool            m_isAutoZooming;
    private bool            m_isScrolling;          // 운동량 값을 이용한 감속이 일어나고 있는지 여부(터치)
    private bool            m_isAutoScrollingX;     // 운동량 값을 이용한 X축 화면드래그가 일어나고 있는지 여부
    private bool            m_isAutoScrollingY;     // 운동량 값을 이용한 Y축 화면드래그가 일어나고 있는지 여부
    private bool            m_isAdjustingX;         // X축 화면 이동을 보정중인지 여부
    private bool            m_isAdjustingY;         // Y축 화면 이동을 보정중인지 여부

    // 값변수
    private float           m_logicRatio;           // 월드/픽셀 비율
    private float           m_visibleMaxZoomFactor; // 보정포함 카메라 최대 줌 비율
    private float           m_visibleMinZoomFactor; // 보정포함 카메라 최소 줌 비율
    private float           m_maxX;                 // 상대 좌표계상의 X최대값
    private float           m_maxY;                 // 상대 좌표계상의 Y최대값
    private float           m_visibleMaxX;          // 보정포함 상대 좌표계상의 X최대값
    private float           m_visibleMaxY;          // 보정포함 상대 좌표계상의 Y최대값
    private float           m_sensibilityScrollMomentum;    // 카메라 관성계산 내부변수
    
    private Vector2         m_startPos;             //처음 드래그 시작한 지점
    private Vector2         m_offsetPos;            //드래그중 변하는 지점
    private Vector2         m_accumlatedDelta;      //회전에 사용하는 델타값 누적 결과

    // 멀티터치 동기화를 위한, 클릭 시작한 터치 핑거의 번호값
    private int             m_originFingerId;       

    // NGUI GUI 조작한 히트 여부 확인 관련
    private Camera          m_nguiCamera;
    private int             m_uiLayerMask;
    private bool            m_isOnGUI;
	
	private	bool			noClickOtherObj;
	
	Ray ray;
	public	Camera			uicamera;
	public	Camera			worldcamera;

	private	Touch			touchZero, touchOne, tt;
    private	Vector2			touchZeroPrevPos, touchOnePrevPos;
	private	Vector2			viewPos0, viewPos1, viewPos0pre, viewPos1pre, avgPos;
	private	Vector2			wPos;
	private	Vector3			pos;
	private	Vector2			targetPos = new Vector2();		// 이동 포지션
	private	bool			isChangedPos;
	private	float			xVelocity, yVelocity;	
	private float			deltaPosX, deltaPosY;
	private float			currZF;
	private	bool			isChangedX, isChangedY;
  	private float 			viewMag, preViewMag, viewMagDelta;

    public void ResetMapInfo(Vector2 mapCenter, float widthMap, float heightMap,
	float maxZF, float minZF, float paddingPix, float zoomPaddingMax, float zoomPaddingMin, float sensibilityScrollMomentum0_1)
    {
        // Keeps the zoom clamp range from being inverted.
        if (minZF > maxZF)
        {
            // 최소줌비율이 최대줌비율보다 큰 경우 최대줌값을 최소줌값으로 설정한다.
            maxZF = minZF;
        }

        // 카메라초기화 체크.
        if (!m_isInited)
        {
            Initialize();
        }

        #region 변수값 설정

        m_mapCenter = mapCenter;
        m_widthMap = widthMap;
        m_heightMap = heightMap;
        m_paddingScrollPixel = paddingPix;
        m_maxZoomFactor = maxZF;
        m_minZoomFactor = minZF;
        m_paddingMaxZF = zoomPaddingMax;
        m_paddingMinZF = zoomPaddingMin;
        m_sensibilityScrollMomentum0_1 = sensibilityScrollMomentum0_1;
        #endregion

        // 최소줌팩터 중에서 가장 큰 비율(비율이 크다는 것은 가로, 세로에 대한 것 중 확대해야하는 수준이 큰 곳)
        float val1 = m_widthCamera / (m_widthMap - (m_paddingScrollPixel * 2));
        // If the padded size is zero or negative, the division gives infinity or a negative value,
        // so the map must be larger than twice the padding.
        float val2 = m_heightCamera / (m_heightMap - (m_paddingScrollPixel * 2));
        float maxVal = (val1 > val2) ? val1 : val2;

        // Raising the minimum zoom keeps the viewport from showing anything past the padded map
        // edge.
        if (maxVal > m_minZoomFactor)
        {
            m_minZoomFactor = maxVal;
        }

        // 보정포함 ZoomFactor값
        m_visibleMaxZoomFactor = m_maxZoomFactor - m_paddingMaxZF;
        m_visibleMinZoomFactor = m_minZoomFactor + m_paddingMinZF;

        // 감속계산값 관련
        if (m_sensibilityScrollMomentum0_1 == 0)
        {
            m_sensibilityScrollMomentum = float.MaxValue;    // 0일 경우 매우 큰 값으로 설정하여 등속운동효과를 얻는다.
        }
        else
        {
            // Maps 0..1 to a decay rate through a base-1.4 logarithm. For example, 0.5 gives about
            // 3.06 and 1 gives 1. Values above 1 turn the rate negative, and below roughly 0.2 it
            // stays above 5.
            m_sensibilityScrollMomentum = Mathf.Log(m_sensibilityScrollMomentum0_1, 1.4f) * -1f + 1f;
        }

        // 기본 줌비율에 대한 상대 X,Y최고값 측정
        Reset_MinMaxXY();

        // 1. 위치값 원점으로 설정.
        Vector3 pos = GetLogicPos();
        // Resets the camera onto the map centre every time map info is applied.
        SetLogicPos(new Vector3(0, 0, pos.z));

        // 유효한 입력값으로 적용되었음을 표시
        m_isValidate = true;
    }

	void	Awake () {
		allmove = 0f;
        GameObject obj = GameObject.Find("Camera");

        // "Camera" 오브젝트가 없을 수도 있으니 확인
        if (obj)
        {
            // UI카메라 계층 알아내기
            m_nguiCamera = obj.GetComponentInChildren<Camera>();
            m_uiLayerMask = obj.layer;
        }

        #region 테스트 코드 (Editor에서 값 두는 것을 잊었을 경우를 대비)
        // Any zero or non-positive size or zoom value replaces all of these fields with fallback
        // values.
        bool hasWrongProperty = false;
        if (m_widthMap == 0)
        {
            hasWrongProperty = true;
        }
        else if (m_heightMap == 0)
        {
            hasWrongProperty = true;
        }
        else if (m_minZoomFactor <= 0)
        {
            hasWrongProperty = true;
        }
        else if (m_maxZoomFactor <= 0)
        {
            hasWrongProperty = true;
        }

        if (hasWrongProperty)
        {
            m_widthMap = 2048;
            m_heightMap = 2048;
            m_minZoomFactor =0.6f;
            m_maxZoomFactor = 2f;

            m_paddingScrollPixel = 100f;

            m_paddingMinZF = 0.05f;
            m_paddingMaxZF = 0.50f;
        }
        #endregion

        // 카메라 초기화
        Initialize();

        // 유효성 값 초기화 시도
        ResetMapInfo(m_mapCenter, m_widthMap, m_heightMap, m_maxZoomFactor, m_minZoomFactor,
            m_paddingScrollPixel, m_paddingMaxZF, m_paddingMinZF, m_sensibilityScrollMomentum0_1);
	}

	void	Start () {
        // Awake always sets m_isValidate through ResetMapInfo, so this fallback runs only if that
        // flag was cleared afterwards.
        if (!m_isValidate)
        {
            // Inspector에 표시된 값이 유효하지 않은 경우 기본 파라메터값으로 초기화
            ResetMapInfo(Vector2.zero, 2048, 2048, 2f, 0.1f, 0.1f, 0.50f, 0.05f, 0.50f);
        }
    }

	void	Update () {
        if (!m_isValidate)
        {
            return;
        }

        #region NGUI위에서 입력에 대처
        // A press that begins on an NGUI collider is ignored by the camera until the button is
        // released.
        if (m_nguiCamera != null)
        {
            // NGUI GUI 위에서 동작 중이라면, 
            if (m_isOnGUI)
            {
                // Touch동작이 끝났다면, 상태 초기화
                if (Input.GetMouseButtonUp(0))
                {
                    m_isOnGUI = false;
                }
                return;
            }

            // GUI를 조작했었는지 여부 추적
            if (Input.GetMouseButtonDown(0))
            {
                Vector2 mousePos = m_nguiCamera.ScreenToWorldPoint(Input.mousePosition);
                Vector3 direction = transform.TransformDirection(Vector3.forward);
                RaycastHit hit;

                // Casts along the z axis from z = -100 against the layer of the "Camera" object
                // only.
                if (Physics.Raycast(new Vector3(mousePos.x, mousePos.y, -100), direction, out hit, 10000, 1 << m_uiLayerMask))
                {
                    m_isOnGUI = true;
                    return;
                }
            }
        }
        #endregion

        #region 멀티터치증가관련 확대/축소
		// Pinch zoom is disabled while the tutorial panel or worldCol is active, and during a
		// LerpMove.
		if (Input.touchCount == 2 && menuMng.panel_tuto.activeSelf == false && !lerpLife &&	!menuMng.worldCol.activeSelf) {
			touchZero = Input.GetTouch (0);
			touchOne = Input.GetTouch (1);

			touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

			// 확대/축소 정도를 계산하기 위한 2점의 ViewportPoint.
			viewPos0 = GetComponent<Camera>().ScreenToViewportPoint (touchZero.position);
			viewPos1 = GetComponent<Camera>().ScreenToViewportPoint (touchOne.position);
			viewPos0pre = GetComponent<Camera>().ScreenToViewportPoint (touchZeroPrevPos);
			viewPos1pre = GetComponent<Camera>().ScreenToViewportPoint (touchOnePrevPos);

			// ViewportPoint간의 거리
			viewMag = (viewPos0 - viewPos1).magnitude;
			preViewMag = (viewPos0pre - viewPos1pre).magnitude;
			viewMagDelta = viewMag - preViewMag;
		
			//터치가 실행된 점.
			avgPos = (touchZero.position + touchOne.position) * 0.5f;
			wPos = GetComponent<Camera>().ScreenToWorldPoint (avgPos);
		
			// Scales the per-frame change in finger spread by frame time and by 200, then zooms
			// about the world point between the fingers.
			ZoomDeltaCamera (viewMagDelta * Time.deltaTime * 200, wPos);
		
			m_isZooming = true;
			StopCoroutine ("ZoomOver");
			// Each pinch frame restarts the timer, so m_isZooming clears only 0.2s after the last
			// pinch frame.
			StartCoroutine ("ZoomOver");
		}
        #endregion

        #region 한손가락터치에 대한 처리
		if (Input.touchCount > 0 && !lerpLife && menuMng.panel_tuto.activeSelf == false)//touchCountが0より大きい時
        {
            tt = Input.GetTouch(0);

            // 멀티터치에 대한 동기화 (클릭중(m_isTouching)에는 핑거값이 바뀌지 못한다.)
            if (m_originFingerId != tt.fingerId)
            {
                m_originFingerId = tt.fingerId;

                if (tt.phase != TouchPhase.Began)
                    ClickBegin(tt.position);
            }
			if (tt.phase == TouchPhase.Began)        //드래그 시작시
            {

                // When menuMng.isDrag is false, the whole touch is blocked until the next Began.
                if (menuMng.isDrag == false)
                {
                    noClickOtherObj = true;
                    return;
                }
				noClickOtherObj = false;
				// A touch landing on a collider tagged "UI" or "DontTouch", through either camera,
				// blocks the drag for the whole touch.
				ray = uicamera.ScreenPointToRay (Input.mousePosition); 
				RaycastHit[] hits = Physics.RaycastAll(ray);
				for (int i = 0; i < hits.Length; i++){
					if(hits[i].collider.CompareTag("UI") || hits[i].collider.CompareTag("DontTouch") ){
						noClickOtherObj = true;
						return;
					}
				}
				ray = worldcamera.ScreenPointToRay (Input.mousePosition); 
				RaycastHit[] hit2 = Physics.RaycastAll(ray);
				for (int i = 0; i < hit2.Length; i++){
					if(hit2[i].collider.CompareTag("UI") || hit2[i].collider.CompareTag("DontTouch") ){
						noClickOtherObj = true;
						return;
					}
				}
				if(!noClickOtherObj)
                ClickBegin(tt.position);
            }
			else if (tt.phase == TouchPhase.Moved  && !m_isZooming && !noClickOtherObj)        //드래그 중
            {
                if (menuMng.isDrag == false)
                {
                    noClickOtherObj = true;
                    return;
                }
                ClickMove(tt.position);
            }
			else if (tt.phase == TouchPhase.Ended && !noClickOtherObj)   //드래그 종료시
            {
                ClickEnd(tt.position);
            }
        }
        #endregion

        #region 화면이동 보정 처리

        // 이동 시작 위치값
        pos = GetLogicPos();            

        // 이동 목표 위치 설정
        targetPos.x = pos.x;
        targetPos.y = pos.y;

        isChangedPos = false;

        // Momentum takes priority. Edge easing runs only once momentum stops and no finger is
        // down.
        if (m_isAutoScrollingX)//화면이동
        {
		    // 이동에 필요한 변수를 가져다가 변수에 대입
            xVelocity = m_accumlatedDelta.x;
            if (xVelocity != 0)
            {
                // 감속에 사용된 후 넘어온 값을 다시 저장
                if (xVelocity > 0.5f || xVelocity < -0.5f)
                {
                    // Exponential decay that takes about Time.deltaTime × rate of the remaining
                    // speed each frame. Below 0.5 it snaps to 0.
                    m_accumlatedDelta.x = Mathf.Lerp(xVelocity, 0f, Time.deltaTime * m_sensibilityScrollMomentum);
                }
                // 너무 낮은 경우 0으로 고정(0.? 작은 값으로 인한 지속적 호출 방지)
                else
                {
                    m_accumlatedDelta.x = 0f;
                }

                // 운동량 설정
                deltaPosX = m_accumlatedDelta.x / m_tk2dC.ZoomFactor;
                targetPos.x = pos.x - deltaPosX;

                // Momentum stops at the hard bound, and the later easing brings the camera back
                // inside the visible bound.
                if (targetPos.x <= -m_maxX || targetPos.x >= m_maxX)
                {
                    m_accumlatedDelta.x = 0;
                }
                targetPos.x = Mathf.Clamp(targetPos.x, -m_maxX, m_maxX);		// 보정값을 포함하지 않은 값
            }
            else
            {
                m_isAutoScrollingX = false;
            }
            isChangedPos = true;
        }
        else if (!m_isTouching)
        {
            isChangedX = false;

            if (m_isAdjustingX)
            {
                // Eases back to the padded bound at a rate of 5, then snaps once within 0.1 so the
                // easing does not crawl on forever.
                if (pos.x < -m_visibleMaxX)
                {
                    targetPos.x = Mathf.Lerp(pos.x, -m_visibleMaxX, Time.deltaTime * 5);
                    if (targetPos.x + 0.1f > -m_visibleMaxX)
                    {
                        targetPos.x = -m_visibleMaxX;
                    }
                    isChangedX = true;
                }

                if (pos.x > m_visibleMaxX)
                {
                    targetPos.x = Mathf.Lerp(pos.x, m_visibleMaxX, Time.deltaTime * 5);
                    if (targetPos.x - 0.1f < m_visibleMaxX)
                    {
                        targetPos.x = m_visibleMaxX;
                    }
                    isChangedX = true;
                }
            }

            if (isChangedX)
            {
                isChangedPos = true;
            }
            else
            {
                // Adjustment ends only on a frame with no correction, so ClickEnd and ZoomOver
                // must set it again.
                m_isAdjustingX = false;
            }
        }

        //세로도 같음
        if (m_isAutoScrollingY)
        {
            yVelocity = m_accumlatedDelta.y;
            if (yVelocity != 0)
            {
                if (yVelocity > 0.5f || yVelocity < -0.5f)
                {
                    m_accumlatedDelta.y = Mathf.Lerp(yVelocity, 0f, Time.deltaTime * m_sensibilityScrollMomentum);
                }
                else
                {
                    m_accumlatedDelta.y = 0f;
                }

                deltaPosY = m_accumlatedDelta.y / m_tk2dC.ZoomFactor;
                targetPos.y = pos.y - deltaPosY;

                if (targetPos.y <= -m_maxY || targetPos.y >= m_maxY)
                {
                    m_accumlatedDelta.y = 0f;
                }
                targetPos.y = Mathf.Clamp(targetPos.y, -m_maxY, m_maxY);
            }
            else
            {
                m_isAutoScrollingY = false;
            }
            isChangedPos = true;
        }
        else if (!m_isTouching)
        {
            isChangedY = false;

            if (m_isAdjustingY)
            {
                if (pos.y < -m_visibleMaxY)
                {
                    targetPos.y = Mathf.Lerp(pos.y, -m_visibleMaxY, Time.deltaTime * 5);
                    if (targetPos.y + 0.1f > -m_visibleMaxY)
                    {
                        targetPos.y = -m_visibleMaxY;
                    }
                    isChangedY = true;
                }

                if (pos.y > m_visibleMaxY)
                {
                    targetPos.y = Mathf.Lerp(pos.y, m_visibleMaxY, Time.deltaTime * 5);
                    if (targetPos.y - 0.1f < m_visibleMaxY)
                    {
                        targetPos.y = m_visibleMaxY;
                    }
                    isChangedY = true;
                }
            }
            
            if (isChangedY)
            {
                isChangedPos = true;
            }
            else
            {
                m_isAdjustingY = false;
            }
        }

        if (isChangedPos)
        {
            SetLogicPos(new Vector3(targetPos.x, targetPos.y, pos.z));
        }

        #endregion

		//Zoomのためのメソッド(auto)
        if (!m_isZooming)
        {
            // Recovers from overzoom at 1 zoom unit per second and from underzoom at 0.3 per
            // second, stopping exactly at the visible limit.
            if (m_tk2dC.ZoomFactor > m_visibleMaxZoomFactor)
            {
                currZF = m_tk2dC.ZoomFactor - Time.deltaTime * 1f;
                if (currZF < m_visibleMaxZoomFactor)
                {
                    currZF = m_visibleMaxZoomFactor;
                }

                ZoomCamera(currZF);
            }
            else if (m_tk2dC.ZoomFactor < m_visibleMinZoomFactor)
            {
                currZF = m_tk2dC.ZoomFactor + Time.deltaTime * 0.3f;
                if (currZF > m_visibleMinZoomFactor)
                {
                    currZF = m_visibleMinZoomFactor;
                }
                ZoomCamera(currZF);
            }
        }
	}

	/// <summary>
	/// Works out the camera's world size in 1280x720 logic units while preserving the screen aspect
	/// ratio.
	/// </summary>
	private void Initialize () {
        // tk2d 카메라 컴포넌트
        m_tk2dC = GetComponent<tk2dCamera>();

        // 픽셀 크기를 비율로 바꾸는데 사용하는 기본해상도 자료들
        int logicWidth = 1280;
        int logicHeight = 720;

        m_tk2dC.nativeResolutionWidth = logicWidth;
        m_tk2dC.nativeResolutionHeight = logicHeight;

        // 픽셀 크기 대신 비율을 이용해서 화면 시야 수치 계산.
        Camera cameraInfo = GetComponent<Camera>();
        float currResoWidth = cameraInfo.pixelWidth;
        float currResoHeight = cameraInfo.pixelHeight;

        float logicAspect = (float)m_tk2dC.nativeResolutionWidth / m_tk2dC.nativeResolutionHeight;
        float aspect = (float)currResoWidth / currResoHeight;

        // On a wider screen the height stays at 720 and the width grows. For example, 1920x1080
        // gives 1280x720, while 2560x1080 gives about 1707x720.
        if (logicAspect < aspect)
        {
            // 기본비율에 비해 가로가 김
            m_widthCamera = m_tk2dC.nativeResolutionHeight * aspect;
            m_heightCamera = m_tk2dC.nativeResolutionHeight;
        }
        else if (logicAspect > aspect)
        {
            // 기본비율에 비해 세로가 길어서 기준값에 맞춤
            m_heightCamera = m_tk2dC.nativeResolutionWidth * (currResoHeight / currResoWidth);
            m_widthCamera = m_tk2dC.nativeResolutionWidth;
        }
        else
        {
            m_widthCamera = m_tk2dC.nativeResolutionWidth;
            m_heightCamera = m_tk2dC.nativeResolutionHeight;
        }

        //초기화 상태 변수들
        m_isInited = true;
        m_isValidate = false;

        // 터치 상태 변수들
        m_isTouching = false;
        m_isZooming = false;
        m_isScrolling = false;

        m_isAutoScrollingX = false;
        m_isAutoScrollingY = false;
        m_isAdjustingX = false;
        m_isAdjustingY = false;


        // 다른 것들.
        m_logicRatio = m_widthCamera / currResoWidth;
    }

    /// <summary>
	/// Reset_XY
    /// 상대 XY좌표의 최고값을 계산하는 메서드.
    /// </summary>
    /// <param name="zf"></param>
    private void Reset_XY(float zf)
    {
        // Hard bounds allow the camera to show the padding strip. The visible bounds exclude it
        // and are rounded to whole units.
        m_maxX = (m_widthMap - (m_widthCamera / zf)) * 0.5f;
        m_maxY = (m_heightMap - (m_heightCamera / zf)) * 0.5f;

        // 보정값을 포함한 최대 영역
        m_visibleMaxX = (m_widthMap - (m_paddingScrollPixel * 2) - (m_widthCamera / zf)) * 0.5f;
        m_visibleMaxX = Mathf.Round(m_visibleMaxX);
        m_visibleMaxY = (m_heightMap - (m_paddingScrollPixel * 2) - (m_heightCamera / zf)) * 0.5f;
        m_visibleMaxY = Mathf.Round(m_visibleMaxY);
    }

	/// <summary>
	/// Reset_MinMaxXY
    /// 현재 카메라의 축소 수치에 알맞은 드래그 좌표값 설정
    /// </summary>
	private void Reset_MinMaxXY()
    {
        float zf = m_tk2dC.ZoomFactor;

        // XY최대값 재계산
        Reset_XY(zf);

        // 위치값을 최대값 안으로 넣기
        Vector3 pos = GetLogicPos();
        pos.x = Mathf.Clamp(pos.x, -m_maxX, m_maxX);
        pos.y = Mathf.Clamp(pos.y, -m_maxY, m_maxY);
        SetLogicPos(pos);
    }

    /// <summary>
    /// Logic Position Setter ※ prop
	/// ex. mapCenter = (100,0) 작동전  transform.position = (100,0,카메라-10f)
    /// newPos = 원하는 게임내부 로직 좌표
    ///     result = (0,0) 자동으로 (100,0,카메라-10f) 으로 값을 바꿔준다
    /// </summary>
    private void SetLogicPos(Vector3 newPos)
    {
        // Converts logic coordinates to world coordinates. This must stay the exact inverse of
        // GetLogicPos.
        transform.position = new Vector3(newPos.x + m_mapCenter.x, newPos.y + m_mapCenter.y, newPos.z);
    }

    /// <summary>
    /// Logic Position Getter ※ prop
    /// SetLogicPos로 되었을 경우
    /// 반환값은 카메라의 실제 위치 - 맵위치로 나온다
    /// </summary>
    /// <returns></returns>
    private Vector3 GetLogicPos()
    {
        Vector3 pos = transform.position;
        return new Vector3(pos.x - m_mapCenter.x, pos.y - m_mapCenter.y, pos.z);
    }

    /// <summary>
	/// ZoomOver
    /// ZoomFactor 값의 자연감속을 막기 위해 지연시간 후 강제 이벤트발생.
    /// </summary>
	/// <returns></returns>
    IEnumerator ZoomOver()
    {
        yield return new WaitForSeconds(DELAY_FOR_END_ZOOM);
        m_isZooming = false;
        m_isAdjustingX = true;
        m_isAdjustingY = true;
    }
	
	/// <summary>
	/// Sets the world position directly, bypassing map bounds and the centre offset.
	/// </summary>
	public void SetPos (Vector2 pos) {
		transform.position = pos;
	}
	public bool	lerpLife;
	Vector3 lerp1;
	Vector3 lerp2;
	
	/// <summary>
	/// Moves 15% of the remaining distance every 0.02s and snaps once within 5 units. While it
	/// runs, lerpLife blocks all touch input.
	/// </summary>
	public IEnumerator LerpMove (Vector2 pos) {
		// Uses the local position, unlike the logic helpers, which work in world space.
		lerp1 = transform.localPosition;
		lerp2 = new Vector3(pos.x, pos.y, lerp1.z);
		lerpLife = true;
		while(lerpLife) {
			lerp1.x= Mathf.Lerp(lerp1.x, lerp2.x, 0.15f);
			lerp1.y = Mathf.Lerp(lerp1.y, lerp2.y, 0.15f);
			transform.localPosition = lerp1;
			if(Vector3.Distance (lerp1, lerp2) < 5) {
				transform.localPosition = lerp2;
				lerpLife = false;
			}
			yield return new WaitForSeconds(0.02f);
		}
	}

	private float	allmove = 0;

    /// <summary>
    /// 입력이 시작하면 방향을 0 으로 설정
    /// </summary>
    /// <param name="inputVec">클릭좌표</param>
    private void ClickBegin(Vector2 inputVec)
    {
		if (menuMng.panel_tuto.activeSelf)
			return;
		if (lerpLife) {
			return;

		}
		// Any accepted touch closes the main info panel, even when it turns out to be a tap and
		// not a drag.
		menuMng.CloseMainInfo ();
        m_isTouching = true;
        m_isScrolling = false;

        m_isAutoScrollingX = false;
        m_isAutoScrollingY = false;

        m_isAdjustingX = false;
        m_isAdjustingY = false;

        m_startPos = inputVec;
        m_offsetPos = inputVec;

        ScrollCamera_Start();
		allmove = 0;
		// worldDrag becomes true only after more than 20 pixels of total travel, so short jitters
		// still count as taps.
		menuMng.worldDrag = false;
    }

    /// <summary>
    /// 왼손 클릭/터치 시 드래그 동작
    /// </summary>
    /// <param name="inputVec">클릭좌표</param>
    private void ClickMove(Vector2 inputVec)
    {
		if(lerpLife)
			return;

        if (m_isScrolling)
        {
			allmove += Mathf.Abs(Vector3.Distance(inputVec,m_offsetPos));
			if(allmove > 20){
				menuMng.worldDrag = true;
			}
            Vector2 newOffsetVec = new Vector2((inputVec.x - m_offsetPos.x), (inputVec.y - m_offsetPos.y));
            m_offsetPos = inputVec;
            ScrollCamera_Move(newOffsetVec, m_tk2dC.ZoomFactor);
        }
        else
        {
            // 현재 위치와 시작 지점의 차이를 계산(y=하) != Window좌표계
            float magVec2 = ((m_startPos.x - inputVec.x) * (m_startPos.x - inputVec.x)) + ((m_startPos.y - inputVec.y) * (m_startPos.y - inputVec.y));

            // 위치 차이가 허용한계 이상인 경우 드래그 스크롤 시작
            if (magVec2 > THRESHOLD_DRAG)
            {
                m_offsetPos = inputVec;
                m_isScrolling = true;
            }
        }
		
    }

    /// <summary>
    /// 왼손 버튼클릭-/터치+ 일 때 감속관련 동작
    /// </summary>
    /// <param name="inputVec">클릭좌표</param>
    private void ClickEnd(Vector2 inputVec)
    {
		if(lerpLife)
			return;
        // Applies the final step of a real drag so that no movement between the last Moved event
        // and release is lost.
        if (!m_isZooming)
        {
            // 현재 위치와 시작 지점의 차이를 계산(y=하) != Window좌표계
            float magVec2 = ((m_startPos.x - inputVec.x) * (m_startPos.x - inputVec.x)) + ((m_startPos.y - inputVec.y) * (m_startPos.y - inputVec.y));

            // 위치 차이가 허용한계치 이상인 경우 드래그 스크롤 시작
            if (magVec2 > THRESHOLD_DRAG)
            {
                Vector2 newOffsetVec = new Vector2((inputVec.x - m_offsetPos.x), (inputVec.y - m_offsetPos.y));
                ScrollCamera_Move(newOffsetVec, m_tk2dC.ZoomFactor);   // 마지막 위치까지 정상적으로 마무리
            }
        }
		
		menuMng.worldDrag = false;
        // Momentum always starts on release, and ZoomFactor decay handles small or zero values.
        ScrollCamera_End();
        m_isTouching = false;
        m_isZooming = false;
        m_isScrolling = false;
        m_isAdjustingX = true;
        m_isAdjustingY = true;
    }

    /// <summary>
    /// ScrollCamera_Start
	/// ZoomFactor를 변경을 제어하기 위해 설정해주는 변수 값 초기화.
    /// </summary>
    private void ScrollCamera_Start()
    {
        // 확대/축소 중단
        m_isZooming = false;

        // 화면드래그 속도 초기화
        m_isAutoScrollingX = false;
        m_isAutoScrollingY = false;
        m_accumlatedDelta = Vector2.zero;
    }

    /// <summary>
    /// ScrollCamera_Move
    /// 클릭/터치 드래그를 이용한 카메라 움직임 적용
    /// </summary>
    /// <param name="delta"></param>
    /// <param name="currZF"></param>
    private void ScrollCamera_Move(Vector2 delta, float currZF)
    {
        //정확한 운동값을 위해 줌비율을 기반으로 실제 이동해야하는 값 계산
        Vector2 movePos = (delta / currZF) * m_logicRatio;
        Vector3 currPos = GetLogicPos();
        Vector2 movedPos = new Vector2(currPos.x - movePos.x , currPos.y - movePos.y);

		movedPos.x = Mathf.Clamp(movedPos.x, -m_maxX, m_maxX);
		movedPos.y = Mathf.Clamp(movedPos.y, -m_maxY, m_maxY);

        SetLogicPos(new Vector3(movedPos.x, movedPos.y, currPos.z));
        
        // 줌팩터를 고려한 운동량 값이 가질 수 있도록 기억.
        m_accumlatedDelta = ((delta * 50) + (m_accumlatedDelta * 50)) / 100;
    }

    /// <summary>
	/// ScrollCamera_End
    /// 스크롤 종료, 자동이동으로 변경, 자유터치시 UpdateTime으로 이동
    /// </summary>
    private void ScrollCamera_End()
    {
        // 카메라 운동량 감소에 의한 드래그
        m_isAutoScrollingX = true;
        m_isAutoScrollingY = true;

        // 강제 감속 중단(지연자연감속과 충돌)
        if (m_isZooming)
        {
            m_isZooming = false;
        }
    }

    public void ZoomCamera(float zf)
    {
		// Hard clamp range. Update later eases the zoom back inside the visible range.
		float		newZoom = Mathf.Clamp(zf, m_minZoomFactor, m_maxZoomFactor);
        m_tk2dC.ZoomFactor = newZoom;

        // Zoom값 변경치 상대좌표 최고값 재계산
        Reset_MinMaxXY();
    }

	/// <summary>
	/// Zooms about worldPos so that the point under the fingers stays fixed on screen.
	/// </summary>
	public void ZoomDeltaCamera(float deltazf, Vector2 worldPos) {

        m_isAdjustingX = false;
        m_isAdjustingY = false;

        // 확대/축소될 타겟위치를 중심으로 이동하기 위해, 보정 값 구하기.
        Vector2 newWorldContent = worldPos - m_mapCenter;
        Vector3 currPos = GetLogicPos();
        float dX = currPos.x - (newWorldContent.x);
        float dY = currPos.y - (newWorldContent.y);

        float oldZoom = m_tk2dC.ZoomFactor;
        // 실제 줌팩터 설정
        float newZoom = Mathf.Clamp(oldZoom + deltazf, m_minZoomFactor, m_maxZoomFactor);
        // The offset from the pivot scales by old/new zoom. For example, at an offset of 100,
        // going from zoom 1 to zoom 2 leaves 50, so the camera moves 50 toward the pivot.
        float dNewX = dX * (oldZoom / newZoom);
        float dNewY = dY * (oldZoom / newZoom);

        // The bounds must be recalculated for the new zoom before moving, so the clamp inside
        // ScrollCamera_Move uses the correct limits.
        Reset_XY(newZoom);  // 상대 XY좌표의 최고값을 재계산하기 위해 진행.
        // ScrollCamera_Move divides by the zoom and multiplies by m_logicRatio, so the logic-unit
        // delta is converted back to pixels first.
        ScrollCamera_Move(new Vector2(dX - dNewX, dY - dNewY) * newZoom / m_logicRatio, newZoom);

        m_tk2dC.ZoomFactor = newZoom;

        // 확대/축소시 다른 생성된 관성에 대한 값 초기화.(없으면 황당한 현상 발생)
        m_accumlatedDelta = Vector2.zero;
	}
	
    #region 테스트 코드
    /// <summary>
    /// 테스틀 위한 메쏘드
    /// </summary>
    /// <param name="value"></param>
    private void ResetMapWidth(float value)
    {
        ResetMapInfo(m_mapCenter, value, m_heightMap, m_maxZoomFactor, m_minZoomFactor, 
            m_paddingScrollPixel, m_paddingMaxZF, m_paddingMinZF, m_sensibilityScrollMomentum0_1);
    }
    private void ResetMapHeight(float value)
    {
        ResetMapInfo(m_mapCenter, m_widthMap, value, m_maxZoomFactor, m_minZoomFactor,
            m_paddingScrollPixel, m_paddingMaxZF, m_paddingMinZF, m_sensibilityScrollMomentum0_1);
    }
    private void ResetMaxZF(float value)
    {
        ResetMapInfo(m_mapCenter, m_widthMap, m_heightMap, value, m_minZoomFactor,
            m_paddingScrollPixel, m_paddingMaxZF, m_paddingMinZF, m_sensibilityScrollMomentum0_1);
    }
    private void ResetMinZF(float value)
    {
        ResetMapInfo(m_mapCenter, m_widthMap, m_heightMap, m_maxZoomFactor, value,
            m_paddingScrollPixel, m_paddingMaxZF, m_paddingMinZF, m_sensibilityScrollMomentum0_1);
    }
    private void ResetPaddingScrollPix(float value)
    {
        ResetMapInfo(m_mapCenter, m_widthMap, m_heightMap, m_maxZoomFactor, m_minZoomFactor,
            value, m_paddingMaxZF, m_paddingMinZF, m_sensibilityScrollMomentum0_1);
    }
    private void ResetPaddingMaxZF(float value)
    {
        ResetMapInfo(m_mapCenter, m_widthMap, m_heightMap, m_maxZoomFactor, m_minZoomFactor,
            m_paddingScrollPixel, value, m_paddingMinZF, m_sensibilityScrollMomentum0_1);
    }
    private void ResetPaddingMinZF(float value)
    {
        ResetMapInfo(m_mapCenter, m_widthMap, m_heightMap, m_maxZoomFactor, m_minZoomFactor, 
            m_paddingScrollPixel, m_paddingMaxZF, value, m_sensibilityScrollMomentum0_1);
    }
    private void ResetSensibility(float value)
    {
        ResetMapInfo(m_mapCenter, m_widthMap, m_heightMap, m_maxZoomFactor, m_minZoomFactor,
            m_paddingScrollPixel, m_paddingMaxZF, m_paddingMinZF, value);
    }
    #endregion
}
