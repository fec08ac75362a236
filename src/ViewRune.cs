/*
 * Drives a rune detail popup: a title, a scrollable description, the rune image, two socket
 * indicators and a scrollable list of up to ten icon/title/value rows. Start caches the row
 * widgets once and hides the popup. Each later showing must begin with Init, which clears every
 * row and the sockets and then makes the popup visible. After Init, callers fill rows by index
 * through SetInfoIcon/SetInfoTitle/SetInfoValue, SetAbility or SetSocket. Close hides it again.
 */
using UnityEngine;

public class ViewRune : MonoBehaviour {
	
	public MenuManager menuMng;
	
	public UIScrollView scrolllabel;
	public UIScrollView scrollvaluelist;
	
	public UILabel label_title;
	public UILabel label_info;
	public UISprite img_runeimg;
	
	public UISprite img_socket1;
    public UISprite img_socket2;
	public UISprite img_socket1_on;
    public UISprite img_socket2_on;
	
	/// <summary>
	/// Each row slot i holds the children named icon_i, icontitle_i and iconlabel_i under
	/// scrollvaluelist, so valid row indices are 0 to 9; anything else throws
	/// IndexOutOfRangeException.
	/// </summary>
	private UISprite[] sprite_info_icon					= new UISprite[10];
	private UILabel[] label_info_title					= new UILabel[10];
	private UILabel[] label_info_value					= new UILabel[10];
	
	private int MAXLENGTH = 10;
	
	public UIButtonMessage btn_close;
	
	// Use this for initialization
	void Start () {
		// Start runs once, so these cached references must exist before any Set method or Init
		// touches a row.
		for( int i = 0 ; i < MAXLENGTH ; i++ )
		{
			sprite_info_icon[i]					= Utility.FindChildGameObject ( scrollvaluelist.gameObject , "icon_" + i ).GetComponent<UISprite>();
			label_info_title[i]					= Utility.FindChildGameObject ( scrollvaluelist.gameObject , "icontitle_" + i ).GetComponent<UILabel>();
			label_info_value[i]					= Utility.FindChildGameObject ( scrollvaluelist.gameObject , "iconlabel_" + i ).GetComponent<UILabel>();
		}
		
		transform.localPosition 				= Constants.SCREEN_HALF;
		
		gameObject.SetActive( false );
	}
	
	public void Init(){
		img_socket1.enabled = false;
		img_socket1_on.enabled = false;
		img_socket2.enabled = false;
		img_socket2_on.enabled = false;
		
		// Init points the close button back at this popup, so a SetBtnClose override only lasts if
		// it is called after Init.
		btn_close.target = gameObject;
		btn_close.functionName = "Close";
		
		for( int i = 0 ; i < MAXLENGTH ; i++ )
		{
			sprite_info_icon[i].gameObject.SetActive( false );
			// Pixel-perfect sizing comes first so the 0.7 scale applies to the sprite's native
			// size.
			sprite_info_icon[i].MakePixelPerfect();
			sprite_info_icon[i].transform.localScale 				= Vector3.one * 0.7f;
			sprite_info_icon[i].atlas								= menuMng.GetAtlas( "commonicon" );
			
			label_info_title[i].gameObject.SetActive( false );
			label_info_title[i].color 								= Color.white;
			
			label_info_value[i].gameObject.SetActive( false );
			label_info_value[i].color 								= Color.white;
		}
		
		scrollvaluelist.InvokeReset(null, 0);
		
		gameObject.SetActive( true );
	}
	
	// 룬 이미지 셋
	public void SetRuneImg(string runename,int runegrade){
		// The sprite is chosen from the rune table's type and grade, e.g. "stone_" + type + "_" +
		// grade, so runename must be a key in runeInfoList.
		img_runeimg.spriteName = "stone_"+DataBase.Instance.runeInfoList[runename].type+"_"+DataBase.Instance.runeInfoList[runename].grade;
	}

	public void SetInfo( string text )
	{	
		label_info.text 						= text;
		label_info.MakePixelPerfect();
		
		scrolllabel.InvokeReset(null, 0);
	}
		
	// 소켓 색상 선택
	private void SelectSocketColor(UISprite sprite, string type){
		// A prefix other than ATK, DEF or SUP leaves the sprite name unchanged.
		switch(type){
			case "ATK" : 
				sprite.spriteName = "blackplace_socket_on_attack";
				break;
			case "DEF" : 
				sprite.spriteName = "blackplace_socket_on_defence";
				break;
			case "SUP" : 
				sprite.spriteName = "blackplace_socket_on_support";
				break;
		}
	}

	// 레이블 텍스트 셋
	public void SetSocket( int index, string uid )
	{
		// Each socket that is present takes one row starting at index. The second socket uses
		// index + 1 only when the first was filled, otherwise it uses index itself. The caller
		// gets no row count back.
		img_socket1.enabled = false;
		img_socket1_on.enabled = false;
		
		img_socket2.enabled = false;
		img_socket2_on.enabled = false;
				
		// 1st socket
		string socketType = SaveLoadManager.Instance.GetRuneSocketName( uid, 1 );

		// A socket name of "x" means the rune has no socket in that slot, and no row is written
		// for it.
		if(socketType != "x"){
		    SetInfoIcon( index, "infoicon_skill" );
			
			// The title comes from the part before the first underscore, so both "ATK" and
			// "ATK_something" give the attack title.
			if(socketType.Split( '_' )[0] == "ATK"){
				SetInfoTitle( index, Language.Instance.GetText( 183 ) + " " + Language.Instance.GetText( 186 ) );
			} else if(socketType.Split( '_' )[0] == "DEF") {
				SetInfoTitle( index, Language.Instance.GetText( 184 ) + " " + Language.Instance.GetText( 186 ) );
			} else if(socketType.Split( '_' )[0] == "SUP") {
				SetInfoTitle( index, Language.Instance.GetText( 185 ) + " " + Language.Instance.GetText( 186 ) );
			}
			
			// A bare "ATK", "DEF" or "SUP" name is shown with text 189 and no lit socket. Longer
			// names light the socket and look up their remodel entry.
			if(socketType != "ATK"&&socketType != "DEF"&&socketType != "SUP"){
				img_socket1_on.enabled = true;
				SelectSocketColor(img_socket1_on,socketType.Split( '_' )[0]);
				
				var attr = SaveLoadManager.Instance.GetRuneSocketValue( uid, 1 );
				if( DataBase.Instance.runeRemodelStringList[socketType].isPer ){
					// Percentage entries are stored as fractions, so a stored 0.5 becomes 50
					// before it replaces "XX" in the template.
					attr *= 100;
				}
				SetInfoValue( index, DataBase.Instance.runeRemodelStringList[socketType].text.Replace("XX",attr.ToString()) );
			}else{
				SetInfoValue( index, Language.Instance.GetText(189) );
			}
			
			index ++;
		}
		
		// 2nd socket
		socketType = SaveLoadManager.Instance.GetRuneSocketName( uid, 2 );
		
		if(socketType != "x"){
			SetInfoIcon( index, "infoicon_skill" );
			
			if(socketType.Split( '_' )[0] == "ATK"){
				SetInfoTitle( index, Language.Instance.GetText( 183 ) + " " + Language.Instance.GetText( 186 ) );
			} else if(socketType.Split( '_' )[0] == "DEF") {
				SetInfoTitle( index, Language.Instance.GetText( 184 ) + " " + Language.Instance.GetText( 186 ) );
			} else if(socketType.Split( '_' )[0] == "SUP") {
				SetInfoTitle( index, Language.Instance.GetText( 185 ) + " " + Language.Instance.GetText( 186 ) );
			}
			
			if(socketType != "ATK"&&socketType != "DEF"&&socketType != "SUP"){
				img_socket2_on.enabled = true;
				SelectSocketColor(img_socket2_on,socketType.Split( '_' )[0]);
				
				var attr = SaveLoadManager.Instance.GetRuneSocketValue( uid, 2 );
				if( DataBase.Instance.runeRemodelStringList[socketType].isPer ){
					attr *= 100;
				}
				SetInfoValue( index, DataBase.Instance.runeRemodelStringList[socketType].text.Replace("XX",attr.ToString()) );
			}else{
				SetInfoValue( index, Language.Instance.GetText(189) );
			}
		}
	}

	public void SetBtnClose(GameObject target , string funcname )
	{
		btn_close.target 						= target;
		btn_close.functionName 					= funcname;
	}
	
	public void SetTitle( string text )
	{
		label_title.text 						= text;
		label_title.MakePixelPerfect();
		// Resets the colour to white, so SetTitleColor only takes effect when called after
		// SetTitle.
		label_title.color 						= Color.white;
	}
	
	public void SetTitleColor( Color color )
	{
		label_title.color 						= color;
	}
	
	
	public void SetInfoIcon( int index , string iconname )
	{
		sprite_info_icon[index].gameObject.SetActive( true );
		sprite_info_icon[index].spriteName 		= iconname;
	}
	
	public void SetInfoTitle( int index , string text )
	{
		label_info_title[index].gameObject.SetActive( true ) ;
		label_info_title[index].text 			= text;
	}
	
	public void SetInfoValue( int index , string text , Color color = default(Color) )
	{
		label_info_value[index].gameObject.SetActive( true );
		label_info_value[index].text 			= text;
		
		// default(Color) is transparent black, so an explicit Color.clear is also shown as white.
		if( color == default(Color) )
		{
			label_info_value[index].color 		= Color.white;
		}
		else
		{
			label_info_value[index].color 		= color;
		}
	}
	
	public void SetAbility( int _index , string _runeattrtype , float _val ){
		// Fills all three parts of one row from the database's rune display lookups for the given
		// attribute type and value.
		SetInfoIcon( _index , DataBase.Instance.GetViewInfo_Rune(_runeattrtype,"p") );
		SetInfoTitle ( _index , DataBase.Instance.GetViewTitle_Rune(_runeattrtype) );
		SetInfoValue( _index , DataBase.Instance.GetViewValue_Rune(_runeattrtype,_val) );
	}
	
	public void Close(){
		AudioManager.Instance.Play( (int)AudioManager._soundEffect.uiEffectClose, false, "effect" );
		
		// The menu manager is notified before the popup deactivates itself.
		menuMng.ClosePopupWorldCheck(gameObject);
		gameObject.SetActive( false );
	}
}
