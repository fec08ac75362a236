using UnityEngine;
using System.Collections;

//////////////////////////////////////////////////////////////////////////
/// 맵 좌표 설정후에 카메라 방향을 기준으로 드래그, zoom 사용이 가능하다.
/// MAP, Max Min 줌, 패딩을 설정하여 maxX, maxY 를 계산한다.
/// 맵 센터가 0,0 이고 로직을 처리하기 때문에 
/// 실질적으로 카메라가 보여지는 곳은 로직 포지션 + 맵 센터 포지션이 된다. 
/// X,Y 이동 최대치 = (맵 가로 세로 길이 - 카메라 가로 세로 길이 or 최대줌때의 가로세로길이)/2로 구해야 할 듯. (단, 해상도 비율이 다를수 있음을 고려하고 대처)  
/// /// 스크롤시 accum 관성 
/// /// zoom factor
/// /// 1~0.1 : 스크롤 마지막에서 바로멈춤 
/// /// 1~1.2  : 스크롤시 맵 끝 단에서 뭉침.  
/// 스크롤 이벤트등 배율을 결정할때는 MapCenter 값을 제외한 Logic 기준으로 배율을 계산해야 한다. 
/// translate 경우 절대 위치가 아닌 상대 위치 값을 넣어 스크롤 시킬 수 있다.
/// setPosition 경우 좌표값을 절대 값 설정하기 때문에 MapCenter 값을 넣어줘야 한다.
/// padding 은 카메라가 보이는 지점을 최대 이동범위 안에 세팅하기 위함.

public class DraggableCamera : MonoBehaviour
{
	// Constants
	private const int WIDTH_LOGIC_RESOLUTION = 960;
	private const int HEIGHT_LOGIC_RESOLUTION = (640);
	private const float ZOOM_PADDING_MAX = 0.5f;// for debug MAX 1
	private const float ZOOM_PADDING_MIN = 0.1f;// for debug MAX 1
	private const float THRESHOLD_DRAG = (16f * 16f); // 이수치를 넘길시 오프셋을 위한 시작점 재설정. 드레그에서 클릭을 구분하는 드레그 이동값 
	private const float DELAY_FOR_END_ZOOM = 0.2f;// 줌종료 딜레이
	
	public float m_widthMap = 0.0f;          // 맵 가로
	public float m_heightMap = 0.0f;         // 맵 세로
	public Vector2 m_mapCenter = Vector2.zero;
	public float m_maxZoomFactor = 0.0f;     // 최대 줌
	public float m_minZoomFactor = 0.0f;     // 최소 줌
	public float m_paddingScrollPixel = 0.0f;// 패딩
	public float m_paddingMaxZF = 0.0f;		 // 패딩을 위한 최대 줌 계산 값 param
	public float m_paddingMinZF = 0.0f;      // 패딩을 위한 최소 줌 계산 값 param
	public float m_sensibilityScrollMomentum0_1 = 0.0f;//스크롤시 탄력정도 .

	/// 해상도 비율에 따른 카메라 용도
	private tk2dCamera m_tk2dC = null;
	private float m_widthCamera = 0.0f;    // 카메라 가로
	private float m_heightCamera = 0.0f;   // 카메라 세로

	/// MAP 검증을 위한 
	private bool m_isInited = false;
	private bool m_isValidate = false;

	/// 기타
	private float m_logicRatio = 0.0f;              // 네이티브 픽셀 해상도 와 논리 해상도 비율 ex) 가로 640 native pixel  == 가로  960 logic res ,세로도 동일하게 1.5  

	/// 계산된 줌  
	private float m_visibleMaxZoomFactor = 0.0f;    // 실제 화면에 보여지는 최대 줌
	private float m_visibleMinZoomFactor = 0.0f;    // 실제 화면에 보여지는 최소 줌

	/// 계산된 Clamp MAX Min XY  Main 
	private float m_maxX = 0.0f;
	private float m_maxY = 0.0f;

	/// 계산된 Clamp MAX Min XY UI 활성시 참조 
	private float m_visibleMaxX = 0.0f;
	private float m_visibleMaxY = 0.0f;

	/// 계산된 감도 
	private float m_sensibilityScrollMomentum = 0.0f;  // 스크롤시 감속 계수

	/// 터치 제어 플래그 
	bool m_isTouching = false;
	bool m_isScrolling = false;

	/// 스크롤 제어 플래그 
	bool m_isAutoScrollingX = false;
	bool m_isAutoScrollingY = false;//스크롤시 탄력 정지 
	bool m_isAdjustingX = false;
	bool m_isAdjustingY = false;	//camera가 보여질때 정상 범위 내에 들어오도록 수정. 

	/// 줌새ㅓ 플래그 
	bool m_isZooming = false;       // 터치 끝나고도 줌이 진행중일때 
	bool m_isAutoZooming = false;   // 가용 줌 범위보다 많이 줌되었을때 자동  줌설정 ing 

	Vector2 m_startPos = Vector2.zero;
	Vector2 m_offsetPos = Vector2.zero;
	Vector2 m_accumlatedDelta = Vector2.zero;

	int m_originFingerId = 999;
	
	Camera m_nguiCamera = null;
	int m_uiLayerMask = 0;
	bool m_isOnGUI = false;
	//////////////////////////////////////////////////////////////////////////

	//////////////////////////////////////////////////////////////////////////
	/// 맵 정보 교체 후 초기화 
	//////////////////////////////////////////////////////////////////////////

	public void ResetMapInfo( Vector2 mapCenter,float widthMap,float heightMap,float maxZF,float minZF,float paddingPix,float zoomPaddingMax,float zoomPaddingMin,float sensibilityScrollMomentum0_1 )
	{
		// When min is greater than max, max is raised to min, so the later clamps never see an
		// inverted range from the caller's values.
		if (minZF > maxZF)
		{
			maxZF = minZF ;
		}

		//first init setting....
		if( false == m_isInited )
		{
			Initialize();
		}

		// 로직 중심좌표 설정 
		m_mapCenter = mapCenter;

		//맵 가로 세로 설정 
		m_widthMap = widthMap;
		m_heightMap = heightMap;
		m_paddingScrollPixel = paddingPix;

		//최대 최소 줌 설정 
		m_maxZoomFactor = maxZF;
		m_minZoomFactor = minZF;

		//계산된 최대 최소 줌을 설정 
		m_paddingMaxZF = zoomPaddingMax;
		m_paddingMinZF = zoomPaddingMin;

		//감속 계수 설정 
		m_sensibilityScrollMomentum0_1 = sensibilityScrollMomentum0_1;

		//~계산 시작 

		//가능 max min 줌 계산 
		float maxMinZF = m_widthCamera / (m_widthMap - (m_paddingScrollPixel*2.0f));
		float maxMinZF2 = m_heightCamera / (m_heightMap - (m_paddingScrollPixel*2.0f));
		float min;

		if( maxMinZF < maxMinZF2 )
		{
			min = maxMinZF2;
		}
		else
		{
			min = maxMinZF;
		}

		// The computed fit can only raise the requested minimum, never lower it. It may end up
		// above m_maxZoomFactor, because the earlier min/max swap ran before this point.
		if( min > m_minZoomFactor )
		{
			m_minZoomFactor = min;
		}


		//최대 최소 줌에 패딩값 설정 
		m_visibleMaxZoomFactor = m_maxZoomFactor - m_paddingMaxZF;
		m_visibleMinZoomFactor = m_minZoomFactor + m_paddingMinZF;


		//감속 계수 설정 
		if( 0f == m_sensibilityScrollMomentum0_1 )
		{
			m_sensibilityScrollMomentum = float.MaxValue;	//줌 아웃시 끝까지 가지 못하게.
		}
		else
		{
			//로그 역함수 :::: $ e^{ \ln a x } = a^x $
			m_sensibilityScrollMomentum = Mathf.Log(m_sensibilityScrollMomentum0_1 , 1.4f) * (-1.0f)+1f;
		}


		//줌에 감속 계수를 따른 x,y 계산.
		Reset_MinMaxXY();

		//카메라 로직 포지션 설정 
		Vector3 cameraPos = GetLogicPos();
		// The camera restarts at the map centre, keeping its z.
		SetLogicPos( new Vector3( 0,0,cameraPos.z ) );


		//계산 완료 
		m_isValidate = true;
	}
	//////////////////////////////////////////////////////////////////////////

	void Awake()
	{
		GameObject pom = GameObject.Find("Camera");
		if (pom)
		{
			m_nguiCamera = pom.GetComponentInChildren<Camera>();
			m_uiLayerMask = pom.layer;
		}

		bool bValidData = false;

		if( 0 == m_widthMap )
		{
			bValidData = true;
		}
		else if( 0 == m_heightMap )
		{
			bValidData = true;
		}
		else if( 0 >= m_minZoomFactor )
		{
			bValidData = true;
		}
		else if( 0 >= m_maxZoomFactor )
		{
			bValidData = true;
		}

		// If any map or zoom field is unset, all of them are replaced with the 2048x2048 defaults.
		// The sensitivity is kept.
		if( true == bValidData )
		{
			m_widthMap = 2048.0f;
			m_heightMap = 2048.0f;
			m_minZoomFactor = 0.6f;
			m_maxZoomFactor = 2.0f;
			m_paddingScrollPixel = 100.0f;
			m_paddingMinZF = 0.05f;// 5%
			m_paddingMaxZF = 0.5f;// 50%

		}

		Initialize();
		ResetMapInfo( m_mapCenter , m_widthMap ,  m_heightMap , m_maxZoomFactor , m_minZoomFactor , m_paddingScrollPixel , m_paddingMaxZF , m_paddingMinZF ,m_sensibilityScrollMomentum0_1 ) ;
	}
	void Start()
	{
		if( false == m_isValidate )
		{
			ResetMapInfo(Vector2.zero , 2048.0f , 2048.0f  , 2.0f , 0.7f , 0.1f , ZOOM_PADDING_MAX , 0.05f ,0.5f);
		}

		//mapCenter , widthMap , heightMap , maxZF , minZF , paddingPix , zoomPaddingMax , zoomPaddingMin ,sensibilityScrollMomentum0_1 

	}
	void Update ()
	{
		///검증에 실패하면 처리해서는 안된다
		if( false == m_isValidate )
		{
			return ;
		}

		//UI 영역이 터치시 조작 방지 
		if( null != m_nguiCamera)
		{
			if (m_isOnGUI == true)
			{
				if (Input.GetMouseButtonUp(0))
				{
					m_isOnGUI = false;
				}
				return;
			}

			// A press that lands on the UI layer blocks every camera input until the mouse button
			// is released. The ray is cast through the UI camera's world point along this camera's
			// forward.
			if (Input.GetMouseButtonDown(0) == true && m_isOnGUI == false)
			{
				Vector3 pointWorldUi = (Vector2)m_nguiCamera.ScreenToWorldPoint(Input.mousePosition);
				Vector3 forward = transform.TransformDirection(Vector3.forward);
				Vector3 origin = new Vector3(pointWorldUi.x, pointWorldUi.y, -100.0f);
				
				if (Physics.Raycast(origin, forward, 10000.0f, (1 << m_uiLayerMask)))
				{
					m_isOnGUI = true;
					return;
				}
			}
		}

		////////////////////////////////////
		//제어 
		if( 2 == Input.touchCount )
		{
			Touch t1 = Input.GetTouch( 0 ) ;
            Touch t2 = Input.GetTouch( 1 ) ;

			// This is the finger position from the previous frame, used to measure how much the
			// pinch distance changed.
			Vector2 t1PreWorld = t1.position - t1.deltaPosition;
			Vector2 t2PreWorld = t2.position - t2.deltaPosition;

			//우선 핀치 하는 두손가락의 위치 
			Vector2 t1PosVp = (Vector2)GetComponent<Camera>().ScreenToViewportPoint( t1.position ) ;
			Vector2 t2PosVp = (Vector2)GetComponent<Camera>().ScreenToViewportPoint( t2.position ) ;
			
			//카메라의 뷰포트 로직을 적용
			Vector2 t1PrePosVp = (Vector2)GetComponent<Camera>().ScreenToViewportPoint( t1PreWorld ) ;
			Vector2 t2PrePosVp = (Vector2)GetComponent<Camera>().ScreenToViewportPoint( t2PreWorld ) ;
			
			//이전 우선 로직에 적용
			float distanceCurrWorld = (t1PosVp - t2PosVp).magnitude ;
			float distancePreWorld = (t1PrePosVp - t2PrePosVp).magnitude ;
			
			//거리를 가깝게 하기 
			float deltaDistance = distanceCurrWorld - distancePreWorld ; 

			Vector3 touchPosition = (Vector2)(t1.position + t2.position) * 0.5f ;
			Vector2 touchWorldPos = (Vector2)GetComponent<Camera>().ScreenToWorldPoint( (Vector3)touchPosition ); ;

			//zoom
			ZoomDeltaCamera(deltaDistance * Time.deltaTime * 100.0f , touchWorldPos ); 

			m_isZooming = true;

			// Restarting the coroutine on every pinch frame means m_isZooming clears only once the
			// pinch has been idle for DELAY_FOR_END_ZOOM seconds.
			StopCoroutine("ZoomOver");
			StartCoroutine("ZoomOver");
		}

		if( 0 < Input.touchCount )
		{
			Touch t = Input.GetTouch( 0 );
			
			// 타이틀 씬에서 home 을 누르면서 process 가 kill 되었다가 다시 살아 났을 때, home 누르면서 입력되어진 touch_end 가 들어 올 수 있다.
			// 이 때, 그 입력을 받지 않도록 하기 위해서 fingerId 를 검사하도록 한다.
			if (m_originFingerId != t.fingerId)
			{
				m_originFingerId = t.fingerId;
				if (t.phase != TouchPhase.Began)
				{
					ClickBegin(t.position);
				}
			}
			
			if( TouchPhase.Began == t.phase )
			{
				ClickBegin(t.position);
			}
			else if( TouchPhase.Moved == t.phase && false == m_isZooming )
			{
				ClickMove(t.position);
			} 
			else if( TouchPhase.Ended == t.phase )
			{
				ClickEnd(t.position);
			}
		}


		////////////////////////////////////
		//처리
		Vector3 cameraPos = GetLogicPos();
		Vector2 cameraPos2D = new Vector2( cameraPos.x , cameraPos.y );

		//스크롤 상태에서 어떤 처리가 수행되었나? ) 관성에 의한 감속이 이뤄졌으면 갱신이 반드시 필요하다. 이는 x,y 모두 마찬가지 
		bool needsSetPos = false;//위치 보정이 수행되었나? 줌이 바뀌엇으면 반드시 수행된다
		
		///////////////////////////////////
		// x 처리 	
		if( true == m_isAutoScrollingX )
		{
			float deltaX = m_accumlatedDelta.x;
			
			if (0.0f != deltaX) // 누적된 스와이프 값이 남아 있을 경우 실행
			{
				// Below 0.5 the remaining momentum is zeroed, because the Lerp alone would only
				// approach zero and never reach it.
				if (deltaX > 0.5f || deltaX < -0.5f) // 스와이프 값이 0.5를 넘기면 보간 계산
				{
					m_accumlatedDelta.x = Mathf.Lerp (deltaX, 0.0f, Time.deltaTime*m_sensibilityScrollMomentum);
				} 
				else //deltaX가 0.5보다 작으면 강제로라도 여백을 크게 확보해서 멈춘다
				{
					m_accumlatedDelta.x = 0.0f;
				}
				
				// 로직에서 관성 델타값으로 이동할 양
				float tempDeltaX = (m_accumlatedDelta.x / m_tk2dC.ZoomFactor);
				
				// 카메라의 좌표에 적용 //plus_ 뺸다
				cameraPos2D.x = cameraPos.x - tempDeltaX;
				
				// Hitting the hard edge kills the momentum so it does not keep pushing against the
				// clamp.
				if (cameraPos2D.x <= -m_maxX || cameraPos2D.x >= m_maxX)//맵 끝단을 넘으면  
				{
					m_accumlatedDelta.x = 0.0f;
				}

				cameraPos2D.x = Mathf.Clamp (cameraPos2D.x , -m_maxX , m_maxX);
			}
			else
			{
				m_isAutoScrollingX = false;				
			}

			needsSetPos = true;
		}
		else if( false == m_isTouching )//터치 제어중이 아닌직 어뎁팅 
		{
			bool isAdjusting = false;
			if( true == m_isAdjustingX )
			{
				if (cameraPos.x < -m_visibleMaxX) 
				{
					cameraPos2D.x = Mathf.Lerp (cameraPos.x, -m_visibleMaxX , Time.deltaTime * 5.0f);
					
					// Within ZOOM_PADDING_MIN of the target it snaps there, because the Lerp would
					// never land exactly.
					if ((cameraPos2D.x + ZOOM_PADDING_MIN) > -m_visibleMaxX) 
					{
						cameraPos2D.x = -m_visibleMaxX;
					}
					
					isAdjusting = true;
				}
				
				if (cameraPos.x > m_visibleMaxX) 
				{
					cameraPos2D.x = Mathf.Lerp (cameraPos.x, m_visibleMaxX , Time.deltaTime * 5.0f);
					
					if ((cameraPos2D.x - ZOOM_PADDING_MIN) < m_visibleMaxX) 
					{
						cameraPos2D.x = m_visibleMaxX;
					}
					
					isAdjusting = true;
				}
			}

			if( true == isAdjusting )
			{
				needsSetPos = true;
			}
			else
			{
				m_isAdjustingX = false;
			}
		}
		///////////////////////////////////
		
		///////////////////////////////////
		// y 처리 	
		if( true == m_isAutoScrollingY )
		{
			float deltaY = m_accumlatedDelta.y;
			
			if (0.0f != deltaY)
			{
				if (deltaY > 0.5f || deltaY < -0.5f) 
				{
					m_accumlatedDelta.y = Mathf.Lerp (deltaY, 0.0f, Time.deltaTime*m_sensibilityScrollMomentum);
				} 
				else 
				{
					m_accumlatedDelta.y = 0.0f;
				}
				
				// 로직에서 관성 델타값으로 이동할 양
				float tempDeltaY = (m_accumlatedDelta.y / m_tk2dC.ZoomFactor);
				
				// 카메라의 좌표에 적용 //plus_ 뺸다
				cameraPos2D.y = cameraPos.y - tempDeltaY;
				
				if (cameraPos2D.y <= -m_maxY || cameraPos2D.y >= m_maxY)
				{
					m_accumlatedDelta.y = 0.0f;
				}

				cameraPos2D.y = Mathf.Clamp (cameraPos2D.y , -m_maxY , m_maxY);
				
			}
			else
			{
				m_isAutoScrollingY = false;				
			}
			needsSetPos = true;

		}
		else if( false == m_isTouching )
		{
			bool isAdjusting = false;
			
			if( true  == m_isAdjustingY ) 
			{
				if (cameraPos.y < -m_visibleMaxY) 
				{
					cameraPos2D.y = Mathf.Lerp (cameraPos.y, -m_visibleMaxY , Time.deltaTime * 5.0f);
					
					if ((cameraPos2D.y + ZOOM_PADDING_MIN) > -m_visibleMaxY) 
					{
						cameraPos2D.y = -m_visibleMaxY;
					}
					
					isAdjusting = true;
				}
				
				if (cameraPos.y > m_visibleMaxY) 
				{
					cameraPos2D.y = Mathf.Lerp (cameraPos.y, m_visibleMaxY , Time.deltaTime * 5.0f);
					
					if ((cameraPos2D.y - ZOOM_PADDING_MIN) < m_visibleMaxY) 
					{
						cameraPos2D.y = m_visibleMaxY;
					}
					
					isAdjusting = true;
				}
			}

			if( true == isAdjusting )
			{
				needsSetPos = true;
			}
			else
			{
				m_isAdjustingY = false;
			}
		}
		///////////////////////////////////

		if( true == needsSetPos )
		{
			SetLogicPos( new Vector3(cameraPos2D.x , cameraPos2D.y ,cameraPos.z ) );
		}
		
		// Once the pinch has settled, zoom drifts back inside the padded zoom range: out at 1 per
		// second, in at 0.3 per second.
		if(false == m_isZooming ) //터치 어댑팅 후에 
		{
			/// 가용 범위보다 과하게 줌 되었을시 
			if (m_tk2dC.ZoomFactor > m_visibleMaxZoomFactor )//when zoom in 
			{
				float zoomOutFactor = m_tk2dC.ZoomFactor - Time.deltaTime * 1.0f;
				if(zoomOutFactor < m_visibleMaxZoomFactor )
				{
					zoomOutFactor = m_visibleMaxZoomFactor ;
				}
				ZoomCamera(zoomOutFactor) ;
			}
			else if (m_tk2dC.ZoomFactor < m_visibleMinZoomFactor)//when zoom out
			{
				float zoomInFactor = m_tk2dC.ZoomFactor + Time.deltaTime * 0.3f;
				if(zoomInFactor > m_visibleMinZoomFactor )
				{
					zoomInFactor = m_visibleMinZoomFactor ;
				}
				ZoomCamera(zoomInFactor ) ;

			}
		}

	}


	///////////////////////////////////////////////////////////////////////////////////////////////////////////
	//카메라 주요함수
	///////////////////////////////////////////////////////////////////////////////////////////////////////////
	//초기화
	void Initialize()
	{
		m_tk2dC = GetComponent<tk2dCamera>();
		m_tk2dC.nativeResolutionWidth = WIDTH_LOGIC_RESOLUTION ; //960
		m_tk2dC.nativeResolutionHeight = HEIGHT_LOGIC_RESOLUTION ; //640

		float realWidth = GetComponent<Camera>().pixelWidth ;
		float realHeight = GetComponent<Camera>().pixelHeight ;

		float logicWidth = (float)m_tk2dC.nativeResolutionWidth ;
		float logicHeight = (float)m_tk2dC.nativeResolutionHeight ;

		float ratioLogic = logicWidth/logicHeight ;	
		float ratioReal = realWidth/realHeight ;

		// 해상도 비율 맞추기
		if( ratioLogic < ratioReal)
		{
			// On a wider screen the logic height stays at 640 and the width grows. For example,
			// 16:9 gives a width of 640*1.777 ≈ 1137.8.
			m_widthCamera  = (float)(logicHeight*ratioReal);
			m_heightCamera = logicHeight;
		}
		else if( ratioLogic > ratioReal)
		{
			// On a narrower screen the width stays at 960 and the height grows. For example, 4:3
			// gives a height of 960*0.75 = 720.
			m_heightCamera = (float)(logicWidth*(realHeight/realWidth));
			m_widthCamera = logicWidth;
		}
		else
		{
			m_widthCamera = logicWidth;
			m_heightCamera = logicHeight;
		}

		m_isInited = true;
		m_isValidate = false;

		//터치 플래그 
		m_isTouching = false;
		m_isZooming = false;
		m_isScrolling = false;

		//스크롤 플래그 
		m_isAutoScrollingX = false;
		m_isAutoScrollingY = false;
		m_isAdjustingX = false;
		m_isAdjustingY = false;


		/////////////////////////////////////////
		m_logicRatio = m_widthCamera / realWidth;

	}

	//////////////////////////////////////////////////////////////////////////
	//제어 함수
	//////////////////////////////////////////////////////////////////////////
	//ZF 를 기준으로 최대 제어 수치를 설정
	//UI 진입시에는 여백을 확보하여 재설정 
	void Reset_XY(float zf)
	{
		// Half the room left after the visible width is taken out of the map, for example (2048 -
		// 960/1.0) * 0.5 = 544 logic units each side of the map centre at zoom 1.0. If the view is
		// wider than the map, this is negative and Mathf.Clamp(-m_maxX, m_maxX) gets min above
		// max.
		m_maxX = ( m_widthMap - (m_widthCamera / zf) ) * 0.5f;
		m_maxY = ( m_heightMap - (m_heightCamera / zf) ) * 0.5f;

		// This is the same bound with the padding taken off both edges. It is used only by the
		// slow snap-back after release, while drags and momentum use the wider m_maxX and m_maxY.
		// With padding 100 at zoom 1.0: (2048 - 200 - 960) * 0.5 = 444.
		m_visibleMaxX	= ( m_widthMap - (m_paddingScrollPixel*2.0f) - (m_widthCamera / zf) ) * 0.5f;;
		m_visibleMaxX 	= Mathf.Round(m_visibleMaxX);
		
		m_visibleMaxY	= ( m_heightMap - (m_paddingScrollPixel*2.0f) - ( m_heightCamera / zf) ) * 0.5f;
		m_visibleMaxY 	= Mathf.Round(m_visibleMaxY);
	}
	
	//현재의 ZF 를 기준으로 최대 제어 수치를 설정
	//UI 진입시에는 여백을 확보하여 재설정 
	void Reset_MinMaxXY()
	{
		// The bounds are rebuilt for the current zoom, and the camera is pulled inside them at
		// once with no easing.
		float zf = m_tk2dC.ZoomFactor;
		Reset_XY( zf );

		Vector3 cameraLogicPos = GetLogicPos();
		cameraLogicPos.x = Mathf.Clamp( cameraLogicPos.x , -m_maxX , m_maxX ) ;
		cameraLogicPos.y = Mathf.Clamp( cameraLogicPos.y , -m_maxY , m_maxY ) ;
		SetLogicPos(cameraLogicPos);
	}

	//////////////////////////////////////////////////////////////////////////
	//get set 포지션 
	//////////////////////////////////////////////////////////////////////////
	//로직포지션 설정.
	void SetLogicPos( Vector3 newPos ) 
	{
		// The stored position is the logic position offset by m_mapCenter. GetLogicPos must stay
		// the exact inverse of this.
		transform.position = new Vector3( newPos.x + m_mapCenter.x , newPos.y + + m_mapCenter.y , newPos.z );
	}
	//로직포지션 취득
	Vector3 GetLogicPos( )
	{
		Vector3 nowPos = transform.position;
		return new Vector3( nowPos.x - m_mapCenter.x , nowPos.y - m_mapCenter.y , nowPos.z );
	}

	IEnumerator ZoomOver()
	{
		// 끝났을때 약간 여유시간
		yield return new WaitForSeconds(DELAY_FOR_END_ZOOM);

		m_isZooming = false;
		m_isAdjustingX = true;
		m_isAdjustingY = true;
	}

	//////////////////////////////////////////////////////////////////////////
	// 마우스 또는 핑거 터치 
	//////////////////////////////////////////////////////////////////////////
	void ClickBegin(Vector2 inputVec)
	{
		// 클릭으로 인해 드래그, 스크롤 관련 상세 상태 초기화
		m_isTouching = true;
		m_isScrolling = false;
		
		m_isAutoScrollingX = false;
		m_isAutoScrollingY = false;
		m_isAdjustingX = false;
		m_isAdjustingY = false;
		
		m_startPos = inputVec;
		m_offsetPos = inputVec;
		
		// 스크롤 시작!
		ScrollCamera_Start();
	}
	
	void ClickMove(Vector2 inputVec)
	{
		if (true == m_isScrolling)
		{
			Vector2 delta = new Vector2(inputVec.x - m_offsetPos.x, inputVec.y - m_offsetPos.y);
			m_offsetPos = inputVec; // Click의 원점은 다시 클릭 할 때 설정
			// 지속적으로 계속 스크롤 한다.
			ScrollCamera_Move(delta, m_tk2dC.ZoomFactor);
			
		}
		else
		{
			// Squared distance, compared against THRESHOLD_DRAG, which is 16 px squared. This
			// avoids a square root.
			float dist = (m_startPos.x - inputVec.x) * (m_startPos.x - inputVec.x) 
				+ (m_startPos.y - inputVec.y) * (m_startPos.y - inputVec.y);
			
			// 스와이프 인식 이동 거리보다 더 멀리 이동했으면 드래그 
			if (THRESHOLD_DRAG < dist)
			{
				// The offset origin moves to the point where the threshold was crossed, so the
				// first drag step does not jump by the whole threshold distance.
				m_offsetPos = inputVec; // 스와이프 인식의 Click 원점을 드래그의 Click 원점으로 변경
				// 드래그 상태로 전환
				m_isScrolling = true;
			}
		}
	}
	
	void ClickEnd(Vector2 inputVec)
	{
		if (false == m_isZooming)
		{
			float dist = (m_startPos.x - inputVec.x) * (m_startPos.x - inputVec.x) 
				+ (m_startPos.y - inputVec.y) * (m_startPos.y - inputVec.y);
			// 스와이프 인식 이동 거리보다 더 멀리 이동했으면 스와이프 
			if (THRESHOLD_DRAG < dist)
			{
				Vector2 delta = new Vector2(inputVec.x - m_offsetPos.x, inputVec.y - m_offsetPos.y);
				// 관성 처리를 위해 누적된 스와이프 값 갱신
				ScrollCamera_Move(delta, m_tk2dC.ZoomFactor);
			}
		}
		// 스크롤 종료! 여기서 빠른 스와이프 상태 결정해준다
		ScrollCamera_End();
		
		m_isTouching = false; 
		m_isZooming = false; //zoom 은 핑거 이벤트 처리가 아니라 초기화 시점만 체크한다.
		m_isScrolling = false;

		m_isAdjustingX = true;
		m_isAdjustingY = true;
	}
	
	//////////////////////////////////////////////////////////////////////////
	// 스크롤 관련
	//////////////////////////////////////////////////////////////////////////
	void ScrollCamera_Start()
	{
		// 관성 초기화
		m_isZooming = false;
		m_isAutoScrollingX = false;
		m_isAutoScrollingY = false;
		m_accumlatedDelta = Vector2.zero;
	}
	
	//delta 값은 화면상의 픽셀값 ( 정배율로 변경해서 각 로직의 해상도 비율로 계산되어 실제 이동치만큼 이동하게 된다 . )
	//즉 실제 이동치는 로직 픽셀로 이동하는 것이며 로직 픽셀을 실제 픽셀로 배율 변환한 것이 디바이스의 픽셀이다.
	//따라서  줌팩터를 나눠서 배율을 맞추고 로직 해상도와 실제 해상도 차이의 배율을 곱해서  옮겨야 하는데. 
	//ex) 실제 해상도가 큰경우 ( 720p 등 ) 실제 픽셀의 변경 11 픽셀이 로직 해상도에서 10픽셀로 바뀐다. 
	//따라서 화면상에 스크롤시 로직 해상도로 변환된 이동만큼의 실제 이동의 수치가 적기 때문에(적은값을 곱하기 때문에) 많이 움직인 것처럼 느껴지게 된다.  
	void ScrollCamera_Move(Vector2 delta, float currZF)
	{
		// A screen delta becomes logic movement: divide by zoom, then scale by the logic ratio.
		// For example, 10 px at zoom 2 with ratio 1.5 moves 7.5 units.
		Vector2 changedValue = delta/currZF * m_logicRatio ;//실제 이동치만큼 이동하는 것고다. ( 각 로직 해상도에서 드래그한 만큼 로직 비율만큼 계산하여 이동하게 된다. ) 로직 이동을하다. 
		
		Vector3 cameraPos = GetLogicPos();
		Vector2 pos = new Vector2(cameraPos.x - changedValue.x, cameraPos.y - changedValue.y);
		pos.x = Mathf.Clamp(pos.x, -m_maxX, m_maxX);
		pos.y = Mathf.Clamp(pos.y, -m_maxY, m_maxY);
		SetLogicPos(new Vector3(pos.x, pos.y, cameraPos.z));
		
		// 현재 Delta 값을 관성 체크 변수에 누적한다.( 2단계로 보간 : 이전 보간 & 현재 보간 & 증폭 )
		m_accumlatedDelta = (delta * 50.0f + m_accumlatedDelta * 50.0f) / (2.0f*50.0f) ;
	}
	
	void ScrollCamera_End()
	{
		// 관성으로 르프 제어
		m_isAutoScrollingX = true;
		m_isAutoScrollingY = true;
		
		if (m_isZooming == true)
		{
			m_isZooming = false;
		}
	}

	//////////////////////////////////////////////////////////////////////////
	//줌 
	public void ZoomCamera(float zf)
	{
		float zoomFactor = Mathf.Clamp( zf , m_minZoomFactor , m_maxZoomFactor ) ;
		m_tk2dC.ZoomFactor = zoomFactor;
		Reset_MinMaxXY() ;
	}

	//특정 로직 포인트를 중심으로 카메라 줌 처리 
	public void ZoomDeltaCamera(float deltazf , Vector2 worldPos)
	{
		// 관성보다 우선하여 강제 제어. 
		m_isAdjustingX = false;
		m_isAdjustingY = false;

		//중심에 대하여 센터로부터 떨어진 카메라 포지션이 본인의 중심 포지션으로 부터 얼마나 떨어져있는지 고려. 		
		Vector2 delta = worldPos - (Vector2)m_mapCenter;//로직처리를 위해 맵 오프셋을 제외 

		//줌 처리 시작 
		Vector3 cameraPos = GetLogicPos();
		// This is the camera's offset from the pinch point in logic space.
		float dx = cameraPos.x - delta.x;
		float dy = cameraPos.y - delta.y;

		//현재 줌 배율
		float zfRatio_1 = m_tk2dC.ZoomFactor;
		
		//상계 하계 제어
		float zf =  Mathf.Clamp( m_tk2dC.ZoomFactor + deltazf , m_minZoomFactor , m_maxZoomFactor );

		/*
			주어진 접점에서 사용자의 갱신전 줌 비율에 따른 현재 카메라 변위 위치로 부터 갱신된 줌 비율에 의해 갱신된 변위에 의한 현재 접점과 카메라 변위간의 거리 차를
			  각 줌 전후 비율의 다름에 의해 추가보정 곱 연산을 수행한다. 
			따라서 , Zoom 전후 값을 기준으로 동일한 지점을 바라보게 하려면, preZoom / newZoom E Zoom 을 곱하여 위치를 다시한번 갱신해주어야 한다.
		        
		*/
		float xDelta = dx * ( zfRatio_1/zf ) ;
		float yDelta = dy * ( zfRatio_1/zf ) ;

		//맥스값을 다시 설정해줘야 이동이 제대로 된다. 
		Reset_XY( zf ) ;

		// The move is passed through ScrollCamera_Move, so it is pre-scaled by zf and divided by
		// m_logicRatio to cancel that conversion. It then sets m_accumlatedDelta, which the next line clears.
		ScrollCamera_Move( new Vector2( dx - xDelta , dy - yDelta ) * zf / m_logicRatio, zf ) ;

		m_tk2dC.ZoomFactor = zf;
		
		m_accumlatedDelta = Vector2.zero;// 관성 제거
		
	}

	//////////////////////////////////////////////////////////
	//에디터 전용 함수 
	//////////////////////////////////////////////////////////
	void ResetMapWidth( float value )
	{
		ResetMapInfo(m_mapCenter ,value, m_heightMap , m_maxZoomFactor  , m_minZoomFactor , m_paddingScrollPixel , m_paddingMaxZF , m_paddingMinZF , m_sensibilityScrollMomentum0_1 ) ;
	}
	void ResetMapHeight( float value )
	{
		ResetMapInfo(m_mapCenter , m_widthMap , value , m_maxZoomFactor  , m_minZoomFactor , m_paddingScrollPixel , m_paddingMaxZF , m_paddingMinZF , m_sensibilityScrollMomentum0_1 ) ;
	}
	void ResetMaxZF( float value )
	{
		ResetMapInfo(m_mapCenter , m_widthMap , m_heightMap , value  , m_minZoomFactor , m_paddingScrollPixel , m_paddingMaxZF , m_paddingMinZF , m_sensibilityScrollMomentum0_1 ) ;
	}
	void ResetMinZF( float value )
	{
		ResetMapInfo(m_mapCenter , m_widthMap , m_heightMap , m_maxZoomFactor  , value , m_paddingScrollPixel , m_paddingMaxZF , m_paddingMinZF , m_sensibilityScrollMomentum0_1 ) ;
	}
	void ResetPaddingScrollPix( float value ) 
	{
		ResetMapInfo(m_mapCenter , m_widthMap , m_heightMap , m_maxZoomFactor  , m_minZoomFactor , value , m_paddingMaxZF , m_paddingMinZF , m_sensibilityScrollMomentum0_1 ) ;
	}
	void ResetPaddingMaxZF( float value ) 
	{
		ResetMapInfo(m_mapCenter , m_widthMap , m_heightMap , m_maxZoomFactor  , m_minZoomFactor , m_paddingScrollPixel , value , m_paddingMinZF , m_sensibilityScrollMomentum0_1 ) ;
	}
	void ResetPaddingMinZF( float value ) 
	{
		ResetMapInfo(m_mapCenter , m_widthMap , m_heightMap , m_maxZoomFactor  , m_minZoomFactor , m_paddingScrollPixel , m_paddingMaxZF , value , m_sensibilityScrollMomentum0_1 ) ;
	}
	void ResetSensibility( float value ) 
	{
		ResetMapInfo(m_mapCenter , m_widthMap , m_heightMap , m_maxZoomFactor  , m_minZoomFactor , m_paddingScrollPixel , m_paddingMaxZF , m_paddingMinZF , value ) ;
	}
}
