/*
 * Runs a map camera that pans with a one-finger drag and carries on with momentum after release,
 * zooms with a two-finger pinch around the pinch midpoint, and eases back inside padded bounds and
 * zoom limits. ResetMapInfo turns the map size and the camera size into zoom limits, a momentum
 * rate and scroll bounds; the camera size comes from Initialize, so Initialize must run first.
 * Each frame, Update drops touches that start on UI or tagged colliders and sends the first touch
 * through ClickBegin, ClickMove and ClickEnd. A second finger goes to ZoomDeltaCamera, after which
 * Update applies momentum decay, edge easing and zoom easing. Positions are kept relative to
 * m_mapCenter through GetLogicPos and SetLogicPos, and ZoomOver stores the zoom in CommonValue for
 * Awake to restore.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class WorldBattle_WorldDragCamera : MonoBehaviour
{  
  public WorldBattle_Manager menuMng;  
  /// <summary>
  /// Total finger travel in screen pixels since ClickBegin, summed only while scrolling; once it
  /// passes 20, menuMng.worldDrag is set to true.
  /// </summary>
  float allmove = 0;

  const int WIDTH_LOGIC_RESOLUTION = 1280;  // 논리 해상도 가로
  const int HEIGHT_LOGIC_RESOLUTION = 720;  // 논리 해상도 세로
  const float ZOOM_PADDING_MAX = 0.5f;      // 확대 여백 최소
  /// <summary>
  /// Update also uses this as the snap tolerance in logic units: edge easing jumps straight to the
  /// bound once it is closer than 0.1.
  /// </summary>
  const float ZOOM_PADDING_MIN = 0.1f;      // 축소 여백 최소
  /// <summary>
  /// Compared against a squared pixel distance, so a drag counts as scrolling only after the finger
  /// moves more than 16 pixels from where it started.
  /// </summary>
  const float THRESHOLD_DRAG = 16 * 16;     // 조작 판정 문턱 값
  /// <summary>
  /// Update restarts ZoomOver on every pinch frame, so this delay counts from the last pinch frame.
  /// </summary>
  const float DELAY_FOR_END_ZOOM = 0.2f;    // 줌 조작 마지막 딜레이
  
  public float m_widthMap;                  // 맵 넓이(논리 해상도)
  public float m_heightMap;                 // 맵 높이(논리 해상도)
  public Vector2 m_mapCenter;               // 맵 카메라 센터    
  public float m_maxZoomFactor;             // 최대 줌 팩터
  public float m_minZoomFactor;             // 최소 줌 팩터
  /// <summary>
  /// Trimmed from each side of the map both for the minimum-zoom fit and for the visible scroll
  /// bounds; a drag may still go past those bounds up to m_maxX/m_maxY.
  /// </summary>
  public float m_paddingScrollPixel;        // 끝 판정 패딩(픽셀)
  public float m_paddingMaxZF;              // 확대 여백
  public float m_paddingMinZF;              // 축소 여백
  public float m_sensibilityScrollMomentum0_1; // 스크롤 모멘텀 민감도

  tk2dCamera m_tk2dC;                       // 카메라 참조
  
  /// <summary>
  /// Camera view size in logic units at zoom factor 1, taken from the 1280x720 logic resolution and
  /// stretched along whichever axis the screen is relatively longer.
  /// </summary>
  float m_widthCamera;                      // 카메라 넓이
  float m_heightCamera;                     // 카메라 높이
  
  bool m_isInited = false;                  // 초기화 체크
  /// <summary>
  /// Update returns at once until ResetMapInfo finishes; Initialize clears this again.
  /// </summary>
  bool m_isValidate = false;                // 유효 체크(리셋 시 갱신)

  /// <summary>
  /// Logic units per screen pixel at zoom 1; for example, a 1920-pixel-wide 16:9 screen gives
  /// 1280/1920 ≈ 0.667.
  /// </summary>
  float m_logicRatio;                       // 화면 좌표계 -> 논리 좌표계 변환 비율
  
  /// <summary>
  /// A pinch may reach the hard limits m_minZoomFactor/m_maxZoomFactor, but when no pinch is active
  /// Update eases the zoom back into this visible range.
  /// </summary>
  float m_visibleMaxZoomFactor;             // 가시 최대 줌 팩터
  float m_visibleMinZoomFactor;             // 가시 최소 줌 팩터
  
  /// <summary>
  /// Hard clamps for the camera center at the current zoom; the m_visibleMax values are the padded
  /// targets that edge easing returns to.
  /// </summary>
  float m_maxX, m_maxY;                     // 카메라 X, Y 최대 범위
  float m_visibleMaxX, m_visibleMaxY;       // 카메라 가시 X, Y 최대 범위
  
  /// <summary>
  /// Multiplies Time.deltaTime as the Lerp fraction for momentum decay; float.MaxValue makes the
  /// fraction clamp to 1, so momentum stops in its first frame.
  /// </summary>
  float m_sensibilityScrollMomentum;        // 스크롤 모멘텀 민감도
  
  bool m_isTouching;                        // 조작중 체크
  bool m_isScrolling;                       // 드래그중 체크
  bool m_isAutoScrollingX;                  // 스크롤 모멘텀 X 체크
  bool m_isAutoScrollingY;                  // 스크롤 모멘텀 Y 체크
  bool m_isAdjustingX;                      // 스크롤 보정 X 체크
  bool m_isAdjustingY;                      // 스크롤 보정 Y 체크
  bool m_isZooming;                         // 줌 조작중 체크
  bool m_isAutoZooming;                     // 자동 조작중 체크
  
  /// <summary>
  /// m_startPos feeds the drag threshold, m_offsetPos is the last touch point applied, and
  /// m_accumlatedDelta is a running average of drag deltas in screen pixels that serves as the
  /// momentum velocity.
  /// </summary>
  Vector2 m_startPos;                       // 조작 시작점
  Vector2 m_offsetPos;                      // 갱신 조작점
  Vector2 m_accumlatedDelta;                // 누적 드래그 이동 거리
  
  /// <summary>
  /// When the touch-0 finger changes while not in its Began phase, for example because the first
  /// finger lifted and another stayed down, the drag restarts at the new finger's position, so the
  /// move is not measured from the old finger.
  /// </summary>
  int m_originFingerId;                     // 최초로 감지된 터치의 fingerId
  
  Camera m_nguiCamera;                      // GUI 카메라
  /// <summary>
  /// Layer index of the object named "Camera", used as a one-layer raycast mask; m_isOnGUI stays
  /// true from a mouse press on that layer until the button is released.
  /// </summary>
  int m_uiLayerMask;                        // GUI 레이어 마스크
  bool m_isOnGUI;                           // Input은 GUI 요소 조작중 체크
  //
  bool noClickOtherObj = false;
  Ray ray;
  public Camera uicamera;
  public Camera worldcamera;
  //
  // 맵 요소 크기 리셋
  public void ResetMapInfo(Vector2 mapCenter, float widthMap, float heightMap, 
                           float maxZF, float minZF, float paddingPix,
                           float zoomPaddingMax, float zoomPaddingMin,
                           float sensibilityScrollMomentum0_1)
  {
    if ((maxZF < 1.0f) || minZF > 1.0f || paddingPix < 0.0f ||
        zoomPaddingMax < 0.0f || zoomPaddingMin < 0.0f ||
        zoomPaddingMax > ZOOM_PADDING_MAX || zoomPaddingMin > ZOOM_PADDING_MIN ||
        sensibilityScrollMomentum0_1 < 0.0f || sensibilityScrollMomentum0_1 > 1.0f)  {
    }
    // 비정상 설정, 정상 값으로 변경(min < max, min <= 2.0)
    if (minZF > maxZF) {
      // Raising max to match keeps min <= max for the clamps in ZoomCamera and ZoomDeltaCamera.
      maxZF = minZF;
    }
    // 초기화 수행되어야함
    if (!m_isInited) {
      // Must come before the zoom-limit maths below, which divides m_widthCamera/m_heightCamera
      // set by Initialize; Initialize also clears m_isValidate, which is set again at the end.
      Initialize();
    }
    // 맵 이미지 중앙위치 갱신
    m_mapCenter = mapCenter;
    
    // 전체 맵 크기
    m_widthMap = widthMap;
    m_heightMap = heightMap;
    
    // 확대, 축소 허용 최대 범위 (줌 팩터 (배율)) 갱신
    m_paddingMaxZF = zoomPaddingMax;
    m_paddingMinZF = zoomPaddingMin;
    // 끝 판정 픽셀 범위
    m_paddingScrollPixel = paddingPix;

    // 기본 확대, 축소 배율
    m_maxZoomFactor = maxZF;
    m_minZoomFactor = minZF;

    // 스크롤 모멘텀 민감도
    m_sensibilityScrollMomentum0_1 = sensibilityScrollMomentum0_1;
    
    // 카메라의 크기가 맵 크기보다 큰 경우 수정
    float zf_by_width = m_widthCamera / (m_widthMap - (m_paddingScrollPixel * 2.0f));
    // Zoom at which the camera view just fits inside the padded map. For example, a 1280x720
    // camera on a 2048x2048 map with 100 px padding gives 1280/1848 ≈ 0.693 and 720/1848 ≈ 0.390.
    float zf_by_height = m_heightCamera / (m_heightMap - (m_paddingScrollPixel * 2.0f));
    float zf_by_max = 1.0f;
    
    // The larger ratio wins because both axes must fit, so 0.693 in the example replaces minZF
    // whenever minZF is smaller.
    if (zf_by_width < zf_by_height) {
      zf_by_max = zf_by_height;
    } else {
      zf_by_max = zf_by_width;
    }
    if (zf_by_max > m_minZoomFactor) {
      m_minZoomFactor = zf_by_max;
    }
    
    // 가시 최대, 최소 확대 배율
    m_visibleMaxZoomFactor = m_maxZoomFactor - m_paddingMaxZF;
    // For example, max 2.0 with padding 0.5 gives a visible max of 1.5, and min 0.693 with padding
    // 0.05 gives a visible min of 0.743.
    m_visibleMinZoomFactor = m_minZoomFactor + m_paddingMinZF;
    
    // 모멘텀 민감도 계산
    if (m_sensibilityScrollMomentum0_1 == 0.0f) {
      m_sensibilityScrollMomentum = float.MaxValue;
    }
    else {
      // Log base 1.4 is negative below 1, so the result is at least 1 for inputs in (0,1]. An
      // input of 1 gives 1, and 0.5 gives about 3.06, so a lower sensitivity makes momentum decay
      // faster.
      m_sensibilityScrollMomentum = 
        Mathf.Log(m_sensibilityScrollMomentum0_1, 1.4f) * -1.0f + 1.0f; 
    }

    // 유동 값 갱신
    Reset_MinMaxXY();

    // 위치 갱신
    Vector3 posVec = GetLogicPos();
    // Puts the camera on m_mapCenter at the current depth; Reset_MinMaxXY above has already
    // refreshed the bounds for the current zoom.
    SetLogicPos(new Vector3(0.0f, 0.0f, posVec.z));
    
    // 리셋 성공
    m_isValidate = true;
  }
  
  void Awake()
  {
    allmove = 0f;
    // GUI 카메라 찾기
    GameObject _guiObj= GameObject.Find("Camera");
    if (_guiObj) {
      m_nguiCamera = _guiObj.GetComponentInChildren<Camera>();
      m_uiLayerMask = _guiObj.layer;
    }

    bool needFastInit = false;
    // Temp: 초기화 값 설정이 동작하지 않는 경우 기본 값으로 초기화 수행(테스트 용)
    if (m_widthMap == 0.0f) {
      needFastInit = true;
    } else if (m_heightMap == 0.0f) {
      needFastInit = true;
    } else if (m_minZoomFactor <= 0.0f) {
      needFastInit = true;
    } else if (m_maxZoomFactor <= 0.0f) {
      needFastInit = true;
    } 

    if (needFastInit) {
      m_widthMap = 2048.0f;
      m_heightMap = 2048.0f;
      
      m_minZoomFactor = 0.6f;
      m_maxZoomFactor = 2.0f;
      
      m_paddingScrollPixel = 100.0f;
      m_paddingMinZF = 0.05f;
      m_paddingMaxZF = 0.5f;
    }
    
    // 카메라 객체 및 기초 사항 초기화
    Initialize();
    
    // 맵 정보 리셋
    ResetMapInfo(m_mapCenter, 
                 m_widthMap, m_heightMap,
                 m_maxZoomFactor, m_minZoomFactor,
                 m_paddingScrollPixel, 
                 m_paddingMaxZF, m_paddingMinZF,
                 m_sensibilityScrollMomentum0_1);
    // Restores the saved zoom and recomputes m_maxX/Y for it.
    m_tk2dC.ZoomFactor = CommonValue.Instance.worldbattle_zoom;
    Reset_MinMaxXY();
  }

  void Start()
  {
    // 리셋 실패한 경우 기본 값으로 초기화
    if (!m_isValidate) {
      // Positional defaults: center at zero, a 2048x2048 map, max zoom 2, min zoom 0.1, padding
      // 0.1 px, zoom paddings 0.5/0.05 and sensitivity 0.5.
      ResetMapInfo(Vector2.zero, 
                   2048.0f, 2048.0f, 
                   2.0f, 0.1f, 
                   0.1f, 0.5f, 0.05f, 
                   0.5f);
    }
  }
  
  void Update () 
  {
    // 초기화 수행하지 않은 경우
    if (!m_isValidate) {
      return;
    }
    
    // 사용자 입력 처리
    //
    // GUI 조작 회피
    if (m_nguiCamera != null) {
      // While a press that began on the GUI layer is held, all camera input is ignored until mouse
      // button 0 is released.
      if (m_isOnGUI) {
        if (Input.GetMouseButtonUp(0)) {
          m_isOnGUI = false;
        }
        return;
      }
      if (Input.GetMouseButtonDown(0)) {
        Vector2 touchPos = (Vector2) m_nguiCamera.ScreenToWorldPoint(Input.mousePosition);
        Vector3 dir = transform.TransformDirection(Vector3.forward);
        // The ray starts at z -100 from the GUI camera's world point and follows this object's
        // forward direction.
        if (Physics.Raycast(new Vector3(touchPos.x, touchPos.y, -100.0f), dir, 10000.0f, 1 << m_uiLayerMask)) {
          m_isOnGUI = true;
          return;
        }
      }
    }
    // A pinch is processed only when the tutorial panel and worldCol are inactive and LerpMove is
    // not running.
    if (Input.touchCount == 2 &&
        !menuMng.panel_tuto.activeSelf && !lerpLife && !menuMng.worldCol.activeSelf)
    {
      // Store both touches.
        touchZero = Input.GetTouch(0);
        touchOne = Input.GetTouch(1);

        // Find the position in the previous frame of each touch.
        touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
        touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

        viewPos0 = GetComponent<Camera>().ScreenToViewportPoint(touchZero.position);
        viewPos1 = GetComponent<Camera>().ScreenToViewportPoint(touchOne.position);
        viewPos0pre = GetComponent<Camera>().ScreenToViewportPoint(touchZeroPrevPos);
        viewPos1pre = GetComponent<Camera>().ScreenToViewportPoint(touchOnePrevPos);

        viewMag = (viewPos0 - viewPos1).magnitude;
        preViewMag = (viewPos0pre - viewPos1pre).magnitude;
        // Finger spread in viewport units (0..1) minus the previous frame's spread; spreading
        // gives a positive value and zooms in. For example, 0.05 at 60 fps gives 0.05 × 0.0167 ×
        // 200 ≈ 0.17 added zoom.
        viewMagDelta = viewMag - preViewMag;

        avgPos = (touchZero.position + touchOne.position) * 0.5f;
        // The pinch midpoint in world coordinates is the focus that ZoomDeltaCamera keeps still on
        // screen.
        wPos = GetComponent<Camera>().ScreenToWorldPoint(avgPos);
        
        ZoomDeltaCamera(viewMagDelta * Time.deltaTime * 200.0f, wPos);
        m_isZooming = true;
        // Restarting ZoomOver every pinch frame keeps m_isZooming true until 0.2 s after the last
        // one.
        StopCoroutine("ZoomOver");
        StartCoroutine("ZoomOver");
    }
    // Touch 0 is handled even during a pinch; only its Moved phase is skipped while m_isZooming is
    // true.
    if (Input.touchCount > 0 && !lerpLife && !menuMng.panel_tuto.activeSelf)
    {
      // 현재 입력 상태 갱신
        tt = Input.GetTouch(0);
        if (m_originFingerId != tt.fingerId)
        {
            m_originFingerId = tt.fingerId;
            if (tt.phase != TouchPhase.Began)
            {
                ClickBegin(tt.position);
            }
        }

        if (tt.phase == TouchPhase.Began)
        {

          // With dragging disabled by the manager, the whole touch is marked so later phases
          // ignore it.
          if (menuMng.isDrag == false) {
            noClickOtherObj = true;
            return;
          }
      
          noClickOtherObj = false;
          // Uses Input.mousePosition rather than tt.position; a hit tagged UI or DontTouch from
          // either camera blocks the touch.
          ray = uicamera.ScreenPointToRay(Input.mousePosition);
          RaycastHit[] rcModels = Physics.RaycastAll(ray);
          for (int i = 0; i < rcModels.Length; i++) {
            if (rcModels[i].collider.CompareTag("UI") || rcModels[i].collider.CompareTag("DontTouch")) {
              noClickOtherObj = true;
              return;
            }
          }
          
          ray = worldcamera.ScreenPointToRay(Input.mousePosition);
          RaycastHit[] rcModels1 = Physics.RaycastAll(ray);
          for (int i1 = 0; i1 < rcModels1.Length; i1++) {
            if (rcModels1[i1].collider.CompareTag("UI") || rcModels1[i1].collider.CompareTag("DontTouch")) {
              noClickOtherObj = true;
              return;
            }
          }

          if (!noClickOtherObj)
            ClickBegin(tt.position);
        }
  
        else if (tt.phase == TouchPhase.Moved)
        {
          if (!m_isZooming) {
            if (noClickOtherObj) {
            }
            else {
              // Checked on every move, so if dragging is turned off mid-touch, the rest of that
              // touch, its ClickEnd included, is ignored.
              if (menuMng.isDrag == false) {
                noClickOtherObj = true;
                return;
              }
              ClickMove(tt.position);
            }
          }
        }
        else if (tt.phase == TouchPhase.Ended)
        {
            // ClickEnd starts momentum and edge easing.
            if(!noClickOtherObj)
                ClickEnd(tt.position);                
        }
    }

    // 위치 조정
    pos = GetLogicPos();
    targetPos = new Vector2(pos.x, pos.y);
    isChangedPos = false;

    if (m_isAutoScrollingX) {
      xVelocity = m_accumlatedDelta.x;
      if (xVelocity != 0.0f) {
        if (xVelocity > 0.5f || xVelocity < -0.5f) {
          // Velocity is in screen pixels and loses deltaTime × sensitivity of itself each frame.
          // For example, 20 at sensitivity 3.06 and 60 fps becomes about 18.98. Below 0.5 it snaps
          // to 0, which ends auto-scroll on the next frame.
          m_accumlatedDelta.x = Mathf.Lerp(xVelocity, 0.0f, Time.deltaTime * m_sensibilityScrollMomentum);
        } else {
          m_accumlatedDelta.x = 0.0f;
        }
        deltaPosX = m_accumlatedDelta.x / m_tk2dC.ZoomFactor;
        targetPos.x = pos.x - deltaPosX;
        if ((targetPos.x <= -m_maxX) || (targetPos.x >= m_maxX)) {
          // Reaching a hard bound stops momentum on this axis.
          m_accumlatedDelta.x = 0.0f;
        }
        targetPos.x = Mathf.Clamp(targetPos.x, -m_maxX, m_maxX);
      } else {
        m_isAutoScrollingX = false;
      }
      isChangedPos = true;
    } else {
      if (!m_isTouching) {
        isChangedX = false;
        // Edge easing runs only after momentum on this axis has ended and no finger is down. It
        // closes 5 × deltaTime of the gap per frame, and the flag clears once the camera is inside
        // the visible bounds.
        if (m_isAdjustingX) {
          // X축 End-Adjusting
          if (pos.x < -m_visibleMaxX) {
            targetPos.x = Mathf.Lerp(pos.x, -m_visibleMaxX, Time.deltaTime * 5.0f);
            if (targetPos.x + ZOOM_PADDING_MIN > -m_visibleMaxX)  {
              targetPos.x = -m_visibleMaxX;
            }          
            isChangedX = true;
          }
          if (pos.x > m_visibleMaxX) {
            targetPos.x = Mathf.Lerp(pos.x, m_visibleMaxX, Time.deltaTime * 5.0f);
            if (targetPos.x - ZOOM_PADDING_MIN < m_visibleMaxX)  {
              targetPos.x = m_visibleMaxX;
            }          
            isChangedX = true;
          }
        }
        if (isChangedX) {
          isChangedPos = true;
        } else {
          m_isAdjustingX = false;
        }
      }
    }
    // The Y axis mirrors the X logic above.
    if (m_isAutoScrollingY) {
      yVelocity = m_accumlatedDelta.y;
      if (yVelocity != 0.0f) {
        if (yVelocity > 0.5f || yVelocity < -0.5f) {
          m_accumlatedDelta.y = Mathf.Lerp(yVelocity, 0.0f, Time.deltaTime * m_sensibilityScrollMomentum);
        } else {
          m_accumlatedDelta.y = 0.0f;
        }
        deltaPosY = m_accumlatedDelta.y / m_tk2dC.ZoomFactor;
        targetPos.y = pos.y - deltaPosY;
        if ((targetPos.y <= -m_maxY) || (targetPos.y >= m_maxY)) {
          m_accumlatedDelta.y = 0.0f;
        }
        targetPos.y = Mathf.Clamp(targetPos.y, -m_maxY, m_maxY);
      } else {
        m_isAutoScrollingY = false;
      }
      isChangedPos = true;
    } else {
      if (!m_isTouching) {
        isChangedY = false;
        if (m_isAdjustingY) {
          // Y축 End-Adjusting
          if (pos.y < -m_visibleMaxY) {
            targetPos.y = Mathf.Lerp(pos.y, -m_visibleMaxY, Time.deltaTime * 5.0f);
            if (targetPos.y + ZOOM_PADDING_MIN > -m_visibleMaxY)  {
              targetPos.y = -m_visibleMaxY;
            }          
            isChangedY = true;
          }
          if (pos.y > m_visibleMaxY) {
            targetPos.y = Mathf.Lerp(pos.y, m_visibleMaxY, Time.deltaTime * 5.0f);
            if (targetPos.y - ZOOM_PADDING_MIN < m_visibleMaxY)  {
              targetPos.y = m_visibleMaxY;
            }          
            isChangedY = true;
          }
        }
        if (isChangedY) {
          isChangedPos = true;
        } else {
          m_isAdjustingY = false;
        }
      }
    }
    if (isChangedPos) {
      SetLogicPos(new Vector3(targetPos.x, targetPos.y, pos.z));
    }
    
    //자동 축소 확대
    if (!m_isZooming) {
      // With no pinch active, a zoom above the visible max drops 1 per second and a zoom below the
      // visible min rises 0.3 per second, stopping at the limit; ZoomCamera also re-clamps the
      // position.
      if (m_tk2dC.ZoomFactor > m_visibleMaxZoomFactor) {
        currZF = m_tk2dC.ZoomFactor-Time.deltaTime*1f;
        if (currZF < m_visibleMaxZoomFactor) {
          currZF = m_visibleMaxZoomFactor;
        }
        ZoomCamera(currZF);
      } else if (m_tk2dC.ZoomFactor < m_visibleMinZoomFactor) {
        currZF = m_tk2dC.ZoomFactor+Time.deltaTime*0.3f;
        if (currZF > m_visibleMinZoomFactor) {
          currZF = m_visibleMinZoomFactor;
        }
        ZoomCamera(currZF);
      }
    }
  }

  void Initialize()
  {
    // 낮은 해상도에서 동작하므로 부족한 부분 채우기
    m_tk2dC = GetComponent<tk2dCamera>();
    m_tk2dC.nativeResolutionWidth = WIDTH_LOGIC_RESOLUTION;
    m_tk2dC.nativeResolutionHeight = HEIGHT_LOGIC_RESOLUTION;
    
    // 논리 해상도에 따른 카메라 화면 크기 계산
    float _camW = (float)GetComponent<Camera>().pixelWidth;
    float _camH = (float)GetComponent<Camera>().pixelHeight;
    
    float _logicW = (float)(m_tk2dC.nativeResolutionWidth);
    float _logicH = (float)(m_tk2dC.nativeResolutionHeight);
    
    // 논리 해상도 비율
    float _logicRatio = _logicW / _logicH;
    float _camRatio = _camW / _camH;
    
    // On a wider screen the height stays 720 and the width grows: 2340x1080 gives 1560x720. On a
    // narrower screen the width stays 1280: 1024x768 gives 1280x960.
    if (_logicRatio < _camRatio) { // 상하 짤림
      m_widthCamera = _logicH * _camRatio;
      m_heightCamera = _logicH;
    } else if (_logicRatio > _camRatio) { // 좌우 짤림
      m_heightCamera = _logicW * (_camH / _camW);
      m_widthCamera = _logicW;
    } else {
      m_widthCamera = _logicW;
      m_heightCamera = _logicH;
    }
    
    // 초기화 체크
    m_isInited = true;
    
    // 유동 값 설정
    m_isValidate = false;
    m_isTouching = false;
    m_isZooming = false;
    m_isScrolling = false;
    
    m_isAutoScrollingX = false;
    m_isAutoScrollingY = false;
    
    m_isAdjustingX = false;
    m_isAdjustingY = false;
    
    // 논리 → 실제 좌표 변환에 사용
    m_logicRatio = m_widthCamera / _camW;
  }
  
  // 카메라 확대(Zooming)값에 따른 가시 MAX - MIN 값 계산
  void Reset_XY(float zf)
  {
    // 맵 가시 범위 계산  
    m_maxX = (m_widthMap - m_widthCamera / zf) * 0.5f;
    // At zoom zf the view covers m_widthCamera/zf, so the center can move half the leftover map
    // each way. For example, map 2048, camera 1280x720 and zf 1 give m_maxX 384 and m_maxY 664.
    m_maxY = (m_heightMap - m_heightCamera / zf) * 0.5f;
    
    // Padding also comes off both sides, and the result is rounded: (2048 − 200 − 1280)/2 gives
    // 284.
    m_visibleMaxX = (m_widthMap - m_paddingScrollPixel * 2.0f - 
                     m_widthCamera / zf) * 0.5f;
    m_visibleMaxX = Mathf.Round(m_visibleMaxX);
    m_visibleMaxY = (m_heightMap - m_paddingScrollPixel * 2.0f - 
                     m_heightCamera / zf) * 0.5f;
    m_visibleMaxY = Mathf.Round(m_visibleMaxY);
  }

  void Reset_MinMaxXY()
  {
    // Called after each zoom change so the position is clamped into the bounds for the new zoom.
    float zf = m_tk2dC.ZoomFactor;    
    Reset_XY(zf);
    
    // 위치 갱신    
    Vector3 currPos = GetLogicPos();
    currPos.x = Mathf.Clamp(currPos.x, -m_maxX, m_maxX);
    currPos.y = Mathf.Clamp(currPos.y, -m_maxY, m_maxY);
    SetLogicPos(currPos);
  }

  // 맵의 중앙을 기준으로 한 위치를 카메라 위치로 설정
  void SetLogicPos(Vector3 newPos)
  {
    // 카메라 실제 위치로 변환해서 설정
    transform.position = new Vector3(newPos.x + m_mapCenter.x, 
        newPos.y + m_mapCenter.y, 
        newPos.z);
  }
  
  // 카메라 실제 위치를 맵의 중앙을 기준으로 변환하여 반환
  Vector3 GetLogicPos()
  {
  
    Vector3 camPos = transform.position;
    return new Vector3(camPos.x - m_mapCenter.x, 
        camPos.y - m_mapCenter.y, 
        camPos.z);
  }
  
  public void SetPos(Vector2 pos)
  {
    // Writes the world position directly, without the m_mapCenter offset or bounds; converting the
    // Vector2 to a Vector3 makes z 0.
    transform.position = pos;
  }
  
  /// <summary>
  /// After the delay this ends the pinch, turns on edge easing and saves the zoom that Awake
  /// restores.
  /// </summary>
  IEnumerator ZoomOver() {
    yield return new WaitForSeconds(DELAY_FOR_END_ZOOM);
    m_isZooming = false;
    
    // 끝 보정
    m_isAdjustingX = true;
    m_isAdjustingY = true;
    CommonValue.Instance.worldbattle_zoom = m_tk2dC.ZoomFactor;
  }

  /// <summary>
  /// Moves 15% of the remaining distance every 0.02 s or longer, then snaps once within 5 units;
  /// from 100 units away that is about 19 steps. While lerpLife is true, touch and pinch input are
  /// ignored.
  /// </summary>
  public IEnumerator LerpMove(Vector2 pos)
  {
    lerp1 = transform.localPosition;
    lerp2 = new Vector3(pos.x, pos.y, lerp1.z);

    lerpLife = true;
    while (lerpLife)
    {
      lerp1.x = Mathf.Lerp(lerp1.x, lerp2.x, 0.15f);
      lerp1.y = Mathf.Lerp(lerp1.y, lerp2.y, 0.15f);
      transform.localPosition = lerp1;
      if (Vector3.Distance(lerp1, lerp2) < 5)
      {
        transform.localPosition = lerp2;
        lerpLife = false;
      }
      yield return new WaitForSeconds(0.02f);
    }
  }

  void ClickBegin(Vector2 inputVec)
  {
    if (menuMng.panel_tuto.activeSelf) return;
    if (lerpLife) return;

    // Cancels momentum and edge easing so the finger takes over at once; worldDrag starts false
    // for each touch.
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
    menuMng.worldDrag = false;
  }

  void ClickMove(Vector2 inputVec)
  {

    if (m_isScrolling) {
      allmove += Mathf.Abs(Vector3.Distance(inputVec, m_offsetPos));
      // More than 20 px of summed scroll travel marks this touch as a drag for menuMng.
      if (allmove > 20f) {
        menuMng.worldDrag = true;
      }
      // 스크롤
      Vector2 deltaDrag = new Vector2(inputVec.x - m_offsetPos.x,
          inputVec.y - m_offsetPos.y);
      m_offsetPos = inputVec;
      
      ScrollCamera_Move(deltaDrag, m_tk2dC.ZoomFactor);
    } else { // Is accumulating
      float dragSquareStartToCurrent = (
                                         (m_startPos.x - inputVec.x) * (m_startPos.x - inputVec.x) +
                                         (m_startPos.y - inputVec.y) * (m_startPos.y - inputVec.y));
      // 드래그 ON
      if (dragSquareStartToCurrent > THRESHOLD_DRAG) {
        // Resetting the offset here keeps the first 16 px of movement from being applied as a
        // jump.
        m_offsetPos = inputVec;
        m_isScrolling = true;
      }
    }
  }
  
  void ClickEnd(Vector2 inputVec)
  {
    // 누른 채로 있으면 스크롤 모멘텀 적용 안 됨.
    if (!m_isZooming) {
      float dragSquareStartToEnd = ((m_startPos.x - inputVec.x) * (m_startPos.x - inputVec.x) +
          (m_startPos.y - inputVec.y) * (m_startPos.y - inputVec.y));
      // Only a touch that ended more than 16 px from its start applies its final segment; a short
      // tap still starts momentum, but with the velocity reset to zero.
      if (dragSquareStartToEnd > THRESHOLD_DRAG) {
        Vector2 lastDelta = new Vector2(inputVec.x - m_offsetPos.x,
            inputVec.y - m_offsetPos.y);
        // 마지막 포인트 드래그 처리
        ScrollCamera_Move(lastDelta, m_tk2dC.ZoomFactor);
      }
    } 
    ScrollCamera_End();

    
    m_isTouching = false;
    m_isZooming = false;
    m_isScrolling = false;
    
    // 끝 보정
    m_isAdjustingX = true;
    m_isAdjustingY = true;    
  }
  
  void ScrollCamera_Start()
  {
    // 누적 비활성화
    m_isZooming = false;
    m_isAutoScrollingX = false;
    m_isAutoScrollingY = false;

    // 가속 축적 초기화
    m_accumlatedDelta = Vector2.zero;
  }
  
  void ScrollCamera_Move(Vector2 delta, float currZF)
  {
    // 카메라 이동    
    Vector2 deltaConv = delta / currZF * m_logicRatio;
    Vector3 currPos = GetLogicPos();
    
    Vector2 nextPos = new Vector2(currPos.x - deltaConv.x, currPos.y - deltaConv.y);
    // 경계는 넘지 않도록 수행
    nextPos.x = Mathf.Clamp(nextPos.x, -m_maxX, m_maxX);
    nextPos.y = Mathf.Clamp(nextPos.y, -m_maxY, m_maxY);
    
    SetLogicPos(new Vector3(nextPos.x, nextPos.y, currPos.z));
    
    // 가속 계산(50% 비율로 축적)
    m_accumlatedDelta = (delta * 50.0f + m_accumlatedDelta * 50.0f) / 100.0f;
  }
  
  void ScrollCamera_End()
  {
    // 스크롤 가속이 계산 종료된 위치로부터 이어지도록 함
    m_isAutoScrollingX = true;
    m_isAutoScrollingY = true;
    
    if (m_isZooming) {
      m_isZooming = false;
    }
  }
  
  public void ZoomCamera(float zf)
  {
    // Unlike ZoomDeltaCamera, this does not move the camera; Reset_MinMaxXY only clamps it into
    // the new bounds.
    float zf_by_limit = Mathf.Clamp(zf, m_minZoomFactor, m_maxZoomFactor);
    m_tk2dC.ZoomFactor = zf_by_limit;
    
    Reset_MinMaxXY();
  }
  
  public void ZoomDeltaCamera(float deltazf, Vector2 worldPos)
  { 
    // 둘다 동작하지 않기 때문에 강제 종료
    m_isAdjustingX = false;
    m_isAdjustingY = false;
    
    // Vertex of viewport rectangle differ from touch position
    Vector2 diffFromTouchPos = worldPos - m_mapCenter;
    
    // now_pos는 화면 중앙 포지션, diffFromTouchPos는 터치 포지션 기준으로 차이값 구한후
    // 현재 줌 계수에서 +- 만큼 더크게 정리함    
    Vector3 currPos = GetLogicPos();
    // Offset from the touch point to the camera center in map-relative units; after zooming it
    // must shrink by currZF/newZF so the touched point stays under the finger.
    float diffFromCenterToWorldPosX = currPos.x - diffFromTouchPos.x;
    float diffFromCenterToWorldPosY = currPos.y - diffFromTouchPos.y;
    
    float currZF = m_tk2dC.ZoomFactor;
    
    float zf_by_limit = Mathf.Clamp(currZF + deltazf, m_minZoomFactor, m_maxZoomFactor);
    
    // Example: camera at 0 and touch at x 100 with zoom 1→2 gives an offset of −100, scaled to
    // −50, a difference of −50 and a new camera x of 50. The touch point is then 50 × 2 = 100
    // screen units from center, as before.
    float zoomRatio = (currZF / zf_by_limit);
    
    // To Keep focus
    float aposX = diffFromCenterToWorldPosX * zoomRatio;
    float aposY = diffFromCenterToWorldPosY * zoomRatio;
    
    // Reset Max Min XY with new ZF
    Reset_XY(zf_by_limit);

    // the point that has to be moved on screen to keep focus
    ScrollCamera_Move(new Vector2(diffFromCenterToWorldPosX - aposX, 
                                  diffFromCenterToWorldPosY - aposY) * (zf_by_limit / m_logicRatio), zf_by_limit);
    
    // Zoom done!
    m_tk2dC.ZoomFactor = zf_by_limit;
    
    // Scroll vars turn off    
    m_accumlatedDelta = Vector2.zero;    
  }

  /// <summary>
  /// Each ResetX wrapper reruns ResetMapInfo with one value replaced and the rest kept; that also
  /// puts the camera back on m_mapCenter.
  /// </summary>
  void ResetMapWidth(float value)
  {
    ResetMapInfo(m_mapCenter,
                 value, m_heightMap,
                 m_maxZoomFactor, m_minZoomFactor,
                 m_paddingScrollPixel,
                 m_paddingMaxZF, m_paddingMinZF,
                 m_sensibilityScrollMomentum0_1);
  }

  void ResetMapHeight(float value)
  {
    ResetMapInfo(m_mapCenter,
                 m_widthMap, value,
                 m_maxZoomFactor, m_minZoomFactor,
                 m_paddingScrollPixel,
                 m_paddingMaxZF, m_paddingMinZF,
                 m_sensibilityScrollMomentum0_1);
  }

  void ResetMaxZF(float value)
  {
    ResetMapInfo(m_mapCenter, 
                 m_widthMap, m_heightMap,
                 value, m_minZoomFactor,
                 m_paddingScrollPixel, 
                 m_paddingMaxZF, m_paddingMinZF,
                 m_sensibilityScrollMomentum0_1);
  }

  void ResetMinZF(float value)
  {
    ResetMapInfo(m_mapCenter, 
                 m_widthMap, m_heightMap,
                 m_maxZoomFactor, value,
                 m_paddingScrollPixel, 
                 m_paddingMaxZF, m_paddingMinZF,
                 m_sensibilityScrollMomentum0_1);
  }

  void ResetPaddingScrollPix(float value)
  {
    ResetMapInfo(m_mapCenter, 
                 m_widthMap, m_heightMap,
                 m_maxZoomFactor, m_minZoomFactor,
                 value, 
                 m_paddingMaxZF, m_paddingMinZF,
                 m_sensibilityScrollMomentum0_1);
  }

  void ResetPaddingMaxZF(float value)
  {
    ResetMapInfo(m_mapCenter, 
                 m_widthMap, m_heightMap,
                 m_maxZoomFactor, m_minZoomFactor,
                 m_paddingScrollPixel, 
                 value, m_paddingMinZF,
                 m_sensibilityScrollMomentum0_1);
  }

  void ResetPaddingMinZF(float value)
  {
    ResetMapInfo(m_mapCenter, 
                 m_widthMap, m_heightMap,
                 m_maxZoomFactor, m_minZoomFactor,
                 m_paddingScrollPixel, 
                 m_paddingMaxZF, value,
                 m_sensibilityScrollMomentum0_1);
  }

  void ResetSensibility(float value)
  {
    ResetMapInfo(m_mapCenter, 
                 m_widthMap, m_heightMap,
                 m_maxZoomFactor, m_minZoomFactor,
                 m_paddingScrollPixel, 
                 m_paddingMaxZF, m_paddingMinZF,
                 value);
  }

  /// <summary>
  /// Scratch fields that hold Update's per-frame values between statements.
  /// </summary>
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
  float xVelocity, yVelocity;
  float deltaPosX, deltaPosY;
  float currZF;
  bool isChangedX;   // 불필요한 연산을 줄이기 위한 용도
  bool isChangedY;   // 불필요한 연산을 줄이기 위한 용도
  float viewMag;
  float preViewMag;
  float viewMagDelta;
  Vector3 lerp1;
  Vector3 lerp2;
  /// <summary>
  /// True while LerpMove runs; pinch, touch handling and ClickBegin all stop while it is set.
  /// </summary>
  bool lerpLife;
}
