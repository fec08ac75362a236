/*
 * Builds and drives a menu panel that shows the player's selected character, two equipped-pet
 * slots, the owned soldiers with their supply total, and held scrolls, and lets the player switch
 * character and equip or release pets. StartInit must run first, because it stores the MenuManager
 * and loads the list-entry prefab that Init_Pet clones; Init then rebuilds every view from
 * SaveLoadManager and DataBase. Buttons reach the handlers through method names given as strings
 * (UIButtonMessage.functionName and SetSkillBtnInfo), so those names must stay in step with the
 * methods. Equip and character changes are saved by SaveLoadManager coroutines, whose callbacks
 * RefreshPet and RefreshChar then redraw the affected parts. Fields such as select_char,
 * select_petnum, now_name, temp_pettype and temp_grade carry state from one handler to the next.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyZip : MonoBehaviour {

	public MenuManager			menuMng;

	public UILabel				label_pet_empty;
	public UISprite				img_char;
	public UILabel				label_info;
	public UILabel				label_charname;
	public UILabel				label_charlevel;
	public UILabel				label_countscroll;
	public UILabel				label_countsolidier;
	/// <summary>
	/// Init hides all four of these and then enables one per scrollInven entry, in enumeration
	/// order, so it expects at most four scrolls.
	/// </summary>
	public UISprite[]			img_scroll			= new UISprite[4];

	public UnityEngine.GameObject		inven_back;
	public UnityEngine.GameObject		inven_menu;
	public UnityEngine.GameObject		inven_char;
	public UnityEngine.GameObject		inven_pet;

	/// <summary>
	/// Index 0 and 1 match equip slots 0 and 1 as used by SaveLoadManager.GetEquipPet; each one is
	/// hidden while its slot is empty.
	/// </summary>
	public GameObject[]			pet_view 			= new GameObject[2];
	/// <summary>
	/// Init fills indices 0 to 7 only, packing the owned soldier types to the front and blanking
	/// the rest.
	/// </summary>
	public UISprite[]			img_solidier		= new UISprite[10];
	public UILabel[]			label_solidier		= new UILabel[8];
	public UISprite[]			img_pet				= new UISprite[2];
	public UILabel[]			label_petlevel		= new UILabel[2];
	public UILabel[]			label_btn_pet		= new UILabel[2];

	/// <summary>
	/// One container per pet tab, indexed by PET_ALL (0), PET_AIR (1), PET_EARTH (2), PET_WATER (3)
	/// and PET_FIRE (4); Init_Pet clones list entries under these.
	/// </summary>
	public UnityEngine.GameObject[]	root_pet			= new UnityEngine.GameObject[5];
	/// <summary>
	/// Tab sprites indexed like root_pet; ClickPetMenu switches their sprite names between the _off
	/// and _on forms.
	/// </summary>
	public UnityEngine.GameObject[]		petmenuout		= new UnityEngine.GameObject[5];
	/// <summary>
	/// Each entry's GameObject name must be a character key, because Init_Char passes that name to
	/// GetCharLevel.
	/// </summary>
	public UnityEngine.GameObject[]		root_char			= new UnityEngine.GameObject[4];

	/// <summary>
	/// Index of the root_pet tab now shown; ClickPetMenu copies it to beforepetstate so it can hide
	/// that tab before showing the new one.
	/// </summary>
	private int					petstate;
	private int					beforepetstate;
	/// <summary>
	/// These values double as indices into root_pet, petmenuout and petindex, so they must stay
	/// within 0 to 4.
	/// </summary>
	private int PET_AIR = 1;
	private int PET_EARTH = 2;
	private int PET_WATER = 3;
	private int PET_FIRE = 4;
	private int PET_ALL = 0;
	
	/// <summary>
	/// Equip slot (0 or 1) being edited. ChangePet sets it from the slot button, and ReleasePet
	/// sets it from the pet's current slot or to -1 when neither slot holds the pet. RefreshPet
	/// uses it as an array index.
	/// </summary>
	private int					select_petnum;
	/// <summary>
	/// Number of entries already placed in each tab, indexed like root_pet; Init_Pet multiplies it
	/// by 220 to get each new entry's x offset.
	/// </summary>
	private int[]				petindex			= new int[] { 0, 0, 0, 0, 0 };

	private UnityEngine.GameObject		prefab_inven;

	private int					count_solidier;
	private int					temp_level;
	private string				temp_pettype;
	private string				temp_grade;

	private string				tempStr;
	private int					petselectstate;

	private UnityEngine.GameObject	tempObj;
	private UnityEngine.Transform		tempTrans;
	/// <summary>
	/// Stat-table key built as name plus "_" plus level by SetCharInfo and SetPetInfo, then read
	/// again by ViewPetSkill; Init_Pet also writes to it, so skill text is only correct after a
	/// SetPetInfo call.
	/// </summary>
	private string				now_name;

	private string				select_char;
	private string				select_pet;
	private string				temppet0;
	private string				temppet1;
	/// <summary>
	/// Pet held by the slot before a SetEquipPet call, so RefreshPet can clear its check mark
	/// afterwards.
	/// </summary>
	private string				beforepet;

	/// <summary>
	/// Has to run before Init, since Init_Pet instantiates prefab_inven and every view goes through
	/// menuMng.
	/// </summary>
	public void StartInit( MenuManager _mng )
	{
		menuMng = _mng;
		prefab_inven = Resources.Load( "UI/myzip_selectlist" ) as GameObject;
		
		transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Opens a confirm popup whose callback is the method name "OpenBarracks2" on the menu
	/// manager's GameObject; this panel takes no further part.
	/// </summary>
	public void OpenAskBarracks()
	{
		menuMng.OpenPopupWindow(Language.Instance.GetText(468), Language.Instance.GetText(469), menuMng.gameObject, "OpenBarracks2");
	}

	
	/// <summary>
	/// Same as OpenAskBarracks, but the popup callback is "OpenBlackSmith2".
	/// </summary>
	public void OpenAskScroll()
	{
		menuMng.OpenPopupWindow(Language.Instance.GetText(467), Language.Instance.GetText(469), menuMng.gameObject, "OpenBlackSmith2");
	}


	/// <summary>
	/// Rebuilds the whole panel: closes the picker overlay, rebuilds pet and character data, then
	/// the soldier and scroll areas. petstate is reset to the air tab, so the first ClickPetMenu
	/// after it hides the air tab.
	/// </summary>
	public void Init()
	{
		petstate 	= PET_AIR;

		menuMng.worldCol.SetActive(true);

		InvenClose();

		Init_Pet();
		Init_Char();

		// Supply used is the sum of count times per-unit supply over the soldier types; for
		// example 3 of a type with supply 2 plus 1 of a type with supply 5 gives 11.
		count_solidier = 0;
		// cursor counts only the owned types, so the slots stay packed with no gaps; the loop
		// checks the first eight entries of NAMELIST_SOLIDIER.
		int cursor = 0;
		for ( int i=0; i<8; i++ )
		{
			if ( SaveLoadManager.Instance.GetSolidierCount(Constants.NAMELIST_SOLIDIER[i]) > 0 )
			{
				label_solidier[cursor].text = "x " + SaveLoadManager.Instance.GetSolidierCount(Constants.NAMELIST_SOLIDIER[i]);
				img_solidier[cursor].spriteName = "sol_" + Constants.NAMELIST_SOLIDIER[i];
				img_solidier[cursor].MakePixelPerfect();
				img_solidier[cursor].transform.localScale = Vector3.one * 0.8f;
				count_solidier += SaveLoadManager.Instance.GetSolidierCount(Constants.NAMELIST_SOLIDIER[i]) * DataBase.Instance.solidierInfoList[Constants.NAMELIST_SOLIDIER[i]].supply;
				cursor++;
			}
		}
		
		// Slots after the last owned type are cleared, so entries left over from an earlier Init
		// with more soldier types disappear.
		for ( int i=cursor; i<8; i++ )
		{
			label_solidier[i].text = string.Empty;
			img_solidier[i].spriteName = "icon_empty";
			img_solidier[i].MakePixelPerfect();
		}

		cursor = 0;
		// All scroll icons are hidden first, so a scroll that has left the inventory since the
		// last Init does not stay visible.
		for ( int i=0; i<4; i++ )
		{
			img_scroll[i].enabled = false;
		}
		foreach ( KeyValuePair<string, string> scroll in SaveLoadManager.Instance.scrollInven )
		{
			img_scroll[cursor].enabled = true;
			img_scroll[cursor].spriteName = "scroll_" + scroll.Value;
			cursor++;
		}

		// Shows the supply used against SaveLoadManager.GetSupply, for example "11 / 20" after the
		// localized prefix.
		label_countsolidier.text = Language.Instance.GetText(49) + " " + count_solidier + " / " + SaveLoadManager.Instance.GetSupply();
	}

	/// <summary>
	/// Shows the overlay with the character picker and hides the pet tabs and the pet tab menu.
	/// </summary>
	private void ChangeChar()
	{
		AudioManager.Instance.Play( 9 );

		inven_back.SetActive(true);
		inven_char.SetActive(true);
		inven_menu.SetActive(false);
		inven_pet.SetActive(false);
	}

	/// <summary>
	/// Opens the pet picker for the slot whose button was pressed. Init_Pet is called first so the
	/// lists and check marks match the saved equipment. A parent name other than "pet0" or "pet1"
	/// leaves select_petnum as it was.
	/// </summary>
	private void ChangePet( GameObject g )
	{
		AudioManager.Instance.Play( 9 );

		Init_Pet();
		
		switch ( g.transform.parent.name )
		{
		case "pet0" :
			select_petnum = 0;
			break;
		case "pet1" :
			select_petnum = 1;
			break;
		}
		
		// Every tab root is hidden, so only the one ClickPetMenu activates below is visible.
		for ( int i=0; i<root_pet.Length; i++ )
		{
			root_pet[i].SetActive(false);
		}
		// An occupied slot opens the tab of its pet's type; for example, a pet of type "water"
		// gives "menu_water". An empty slot, or one holding the key "jjuguri", opens the all tab.
		if ( SaveLoadManager.Instance.GetEquipPet( select_petnum ) != string.Empty && SaveLoadManager.Instance.GetEquipPet( select_petnum ) != "jjuguri" )
		{
			ClickPetMenu("menu_" + SaveLoadManager.Instance.GetPetType( SaveLoadManager.Instance.GetEquipPet( select_petnum ) ));
		}
		else
		{
			// The "menu_all" tab is found as a sibling of the air tab sprite, under the same
			// parent.
			ClickPetMenu(petmenuout[PET_AIR].transform.parent.Find("menu_all").gameObject);
		}
		inven_back.SetActive(true);
		inven_char.SetActive(false);
		inven_menu.SetActive(true);
		inven_pet.SetActive(true);
	}

	/// <summary>
	/// Button entry point: the GameObject's name is used as the tab key, such as "menu_fire".
	/// </summary>
	void ClickPetMenu( GameObject g )
	{
		ClickPetMenu( g.name );
	}
	
	/// <summary>
	/// Turns every tab sprite off, hides the previously shown root, then switches on the sprite and
	/// root for the requested tab. A string that matches no case leaves petstate unchanged, so the
	/// previous tab is shown again with all sprites off.
	/// </summary>
	void ClickPetMenu( string str )
	{
		AudioManager.Instance.Play( 9 );
		
		beforepetstate = petstate;
		petmenuout[PET_ALL].GetComponent<UISprite>().spriteName = "tab_allelemental_off";
		petmenuout[PET_AIR].GetComponent<UISprite>().spriteName = "tab_elemental_air_off";
		petmenuout[PET_EARTH].GetComponent<UISprite>().spriteName = "tab_elemental_earth_off";
		petmenuout[PET_WATER].GetComponent<UISprite>().spriteName = "tab_elemental_water_off";
		petmenuout[PET_FIRE].GetComponent<UISprite>().spriteName = "tab_elemental_fire_off";
		
		root_pet[beforepetstate].SetActive(false);
		
		switch ( str )
		{
		case "menu_all" :
			petstate = PET_ALL;
			petmenuout[PET_ALL].GetComponent<UISprite>().spriteName = "tab_allelemental_on";
			break;
		case "menu_air" :
			petstate = PET_AIR;
			petmenuout[PET_AIR].GetComponent<UISprite>().spriteName = "tab_elemental_air_on";
			break;
		case "menu_earth" :
			petstate = PET_EARTH;
			petmenuout[PET_EARTH].GetComponent<UISprite>().spriteName = "tab_elemental_earth_on";
			break;
		case "menu_water" :
			petstate = PET_WATER;
			petmenuout[PET_WATER].GetComponent<UISprite>().spriteName = "tab_elemental_water_on";
			break;
		case "menu_fire" :
			petstate = PET_FIRE;
			petmenuout[PET_FIRE].GetComponent<UISprite>().spriteName = "tab_elemental_fire_on";
			break;
		}

		// The chosen tab has no entries, so a localized empty-list message is shown in place of a
		// list.
		if ( root_pet[petstate].transform.childCount == 0 )
		{
			label_pet_empty.enabled = true;
			label_pet_empty.text = Language.Instance.GetText(148);
			label_pet_empty.MakePixelPerfect();
		}
		else
		{
			label_pet_empty.enabled = false;
		}

		root_pet[petstate].SetActive(true);
	}

	/// <summary>
	/// The "charview" button shows the character currently selected in the save; any other button's
	/// parent name is taken as the character key. The view window is reset and typed before
	/// SetCharInfo fills its rows, and the story text is added last.
	/// </summary>
	void ViewChar( GameObject g )
	{
		AudioManager.Instance.Play( 9 );
		
		if ( g.name == "charview" )
		{
			select_char = SaveLoadManager.Instance.GetSelectChar();
		}
		else
		{
			select_char = g.transform.parent.name;
		}
		
		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.SetBBSType( "char", select_char );
		menuMng.mng_viewwindow.SetViewType( "info");
		SetCharInfo();
		menuMng.mng_viewwindow.SetInfo( "scroll", DataBase.Instance.GetText("charInfo_story", select_char), default(Color) );
	}

	/// <summary>
	/// The button's parent is a list entry named by the pet's inventory key (see Init_Pet). It is
	/// stored in select_char because SetPetInfo reads that field, and SetPetInfo has to run before
	/// the story line, since it sets temp_pettype and temp_grade.
	/// </summary>
	void ViewPet( GameObject g )
	{
		AudioManager.Instance.Play( 9 );
		
		select_char = g.transform.parent.name;
		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.SetBBSType( "pet", SaveLoadManager.Instance.GetPetType(select_char) + SaveLoadManager.Instance.GetPetGrade(select_char) );
		menuMng.mng_viewwindow.SetViewType( "info");
		SetPetInfo();
		menuMng.mng_viewwindow.SetInfo( "scroll", DataBase.Instance.GetText( "petInfo_story", temp_pettype + temp_grade), default(Color));
	}

	/// <summary>
	/// Fills title, element icon, stat rows 0 to 9 and skill buttons for select_char, using stats
	/// looked up under now_name.
	/// </summary>
	private void SetCharInfo()
	{
		temp_level = SaveLoadManager.Instance.GetCharLevel(select_char);
		// A level of 0 means the character is not owned. It is shown as level 1, so the lookup
		// uses key "hark_1" rather than "hark_0" for an unowned "hark".
		if ( temp_level == 0 )
		{
			temp_level = 1;
		}
		now_name = select_char + "_" + temp_level;

		menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText("charInfo_name", select_char) + " " + Language.Instance.GetText(43) + " " + temp_level);
		menuMng.mng_viewwindow.SetSmallIcon( "iller", DataBase.Instance.charInfoList[select_char].elemental, 1f);

		// Each bonus is a fraction of the base value, added on top of it, and per adds up the
		// fractions. For example, base HP 1000 with a guild bonus of 0.1 and a deco bonus of 0.05
		// gives 1150, shown as "1150 (+15.00%)".
		float tempValue = DataBase.Instance.charStatList[now_name].hp;
		float ori_value = tempValue;
		float per = 0;
		if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("herohpper")){
			tempValue += ori_value * DataBase.Instance.FindGuileSkillValue("herohpper");
			per += DataBase.Instance.FindGuileSkillValue("herohpper");
		}
		tempValue+= ori_value * SaveLoadManager.Instance.GetDecoStat("hero_hp");
		per+= SaveLoadManager.Instance.GetDecoStat("hero_hp");
		menuMng.mng_viewwindow.SetInfoIcon( 0, "infoicon_hp", string.Empty, 0.8f );
		menuMng.mng_viewwindow.SetInfoTitle( 0, Language.Instance.GetText(1231) );
		// With no bonus, only the plain value is shown and the percentage suffix is left off.
		if (per == 0)
		{
			menuMng.mng_viewwindow.SetInfoValue( 0, tempValue.ToString());
		}
		else
		{

			menuMng.mng_viewwindow.SetInfoValue( 0, tempValue.ToString() + " (" + (per>0? "+":"-") + string.Format("{0:F2}", per*100) +"%)");			
		}
		
		// Power adds the guild and deco bonuses plus the deco bonus for the character's element;
		// an element outside the four cases gets no elemental bonus.
		tempValue = DataBase.Instance.charStatList[now_name].power;
		ori_value = tempValue;
		per = 0;
		if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("heroattackper")){
			tempValue += ori_value * DataBase.Instance.FindGuileSkillValue("heroattackper");
			per += DataBase.Instance.FindGuileSkillValue("heroattackper");
		}
		tempValue += ori_value * SaveLoadManager.Instance.GetDecoStat("hero_power");
		per += SaveLoadManager.Instance.GetDecoStat("hero_power");
		switch( DataBase.Instance.charInfoList[select_char].elemental )
		{
			case "water" :
				tempValue += ori_value * SaveLoadManager.Instance.GetDecoStat("all_power_water");
				per += SaveLoadManager.Instance.GetDecoStat("all_power_water");
				break;
			case "fire" :
				tempValue += ori_value * SaveLoadManager.Instance.GetDecoStat("all_power_fire");
				per+= SaveLoadManager.Instance.GetDecoStat("all_power_fire");
				break;
			case "earth" :
				tempValue += ori_value * SaveLoadManager.Instance.GetDecoStat("all_power_earth");
				per += SaveLoadManager.Instance.GetDecoStat("all_power_earth");
				break;
			case "air" :
				tempValue += ori_value * SaveLoadManager.Instance.GetDecoStat("all_power_air");
				per += SaveLoadManager.Instance.GetDecoStat("all_power_air");
				break;
		}

		// Attack type "p" picks the physical power icon and title; any other value picks the magic
		// ones.
		if ( DataBase.Instance.charInfoList[select_char].attacktype == "p" )
		{
			menuMng.mng_viewwindow.SetInfoIcon( 1, "infoicon_power", string.Empty, 0.8f );
			menuMng.mng_viewwindow.SetInfoTitle( 1, Language.Instance.GetText(1200) );
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoIcon( 1, "infoicon_mpower", string.Empty, 0.8f );
			menuMng.mng_viewwindow.SetInfoTitle( 1, Language.Instance.GetText(1219) );
		}
		if (per == 0 ){					
			menuMng.mng_viewwindow.SetInfoValue( 1, tempValue.ToString() );			
		}else
		{
			menuMng.mng_viewwindow.SetInfoValue( 1, tempValue.ToString() + " (" + (per>0? "+":"-") +  string.Format("{0:F2}", per*100) +"%)");
		}


		menuMng.mng_viewwindow.SetInfoIcon( 2, "infoicon_attackspeed", string.Empty, 0.8f );
		menuMng.mng_viewwindow.SetInfoTitle( 2, Language.Instance.GetText(1203) );
		menuMng.mng_viewwindow.SetInfoValue( 2, DataBase.Instance.charStatList[now_name].attackspeed.ToString() );

		menuMng.mng_viewwindow.SetInfoIcon( 3, "infoicon_physhield", string.Empty, 0.8f );
		menuMng.mng_viewwindow.SetInfoTitle( 3, Language.Instance.GetText(1204) );
		// Defense values are multiplied by 100 before display, so 0.25 shows as 25.
		menuMng.mng_viewwindow.SetInfoValue( 3, (DataBase.Instance.charStatList[now_name].def*100).ToString() );

		menuMng.mng_viewwindow.SetInfoIcon( 4, "infoicon_magicshield", string.Empty, 0.8f );
		menuMng.mng_viewwindow.SetInfoTitle( 4, Language.Instance.GetText(1205) );
		menuMng.mng_viewwindow.SetInfoValue( 4, (DataBase.Instance.charStatList[now_name].mdef*100).ToString() );

		menuMng.mng_viewwindow.SetInfoTitle( 5, Language.Instance.GetText(1230) );
		menuMng.mng_viewwindow.SetInfoIcon( 5, "infoicon_skilltime", string.Empty, 0.8f );
		menuMng.mng_viewwindow.SetInfoValue( 5, DataBase.Instance.charStatList[now_name].cooltime.ToString());
		

		menuMng.mng_viewwindow.SetInfoTitle( 6, Language.Instance.GetText(1201) );
		menuMng.mng_viewwindow.SetInfoIcon( 6, "infoicon_attackrange", string.Empty, 0.8f );
		menuMng.mng_viewwindow.SetInfoValue(6, DataBase.Instance.charInfoList[select_char].range.ToString());

		// Row 7 gets an empty value; its text appears through skill button 0, which
		// SetSkillBtnInfo links to row 7.
		menuMng.mng_viewwindow.SetInfoIcon( 7, "infoicon_skill", string.Empty, 0.8f );
		menuMng.mng_viewwindow.SetInfoTitle( 7, Language.Instance.GetText(1234) );
		menuMng.mng_viewwindow.SetInfoValue( 7, string.Empty );
		menuMng.mng_viewwindow.SetInfoIcon( 8, "infoicon_skill", string.Empty, 0.8f );
		menuMng.mng_viewwindow.SetInfoTitle( 8, Language.Instance.GetText(1236) );
		menuMng.mng_viewwindow.SetInfoValue( 8, DataBase.Instance.GetText("charInfo_skill1", select_char));
		

		// "hark" gets only two skill buttons and no row 9; every other character gets a third
		// button tied to row 9. Each button calls ViewCharSkill by name.
		if ( select_char == "hark" )
		{
			menuMng.mng_viewwindow.SetSkillBtn( true, true, false );
			menuMng.mng_viewwindow.SetSkillBtnInfo( 0, 7, this.gameObject, "ViewCharSkill" );
			menuMng.mng_viewwindow.SetSkillBtnInfo( 1, 8, this.gameObject, "ViewCharSkill" );
		}
		else
		{
			menuMng.mng_viewwindow.SetSkillBtn( true, true, true );
			menuMng.mng_viewwindow.SetInfoIcon( 9, "infoicon_skill", string.Empty, 0.8f );
			menuMng.mng_viewwindow.SetInfoTitle( 9, Language.Instance.GetText(1237) );
			menuMng.mng_viewwindow.SetInfoValue( 9, DataBase.Instance.GetText("charInfo_skill2", select_char));
			menuMng.mng_viewwindow.SetSkillBtnInfo( 0, 7, this.gameObject, "ViewCharSkill" );
			menuMng.mng_viewwindow.SetSkillBtnInfo( 1, 8, this.gameObject, "ViewCharSkill" );
			menuMng.mng_viewwindow.SetSkillBtnInfo( 2, 9, this.gameObject, "ViewCharSkill" );

		}

		menuMng.mng_viewwindow.SetBigImg( "iller", "iller_char_" + select_char, 0.6f );
	}

	/// <summary>
	/// Loads the pet's level, type and grade from the key in select_char into temp_level,
	/// temp_pettype and temp_grade, which ViewPet, ViewOutPet and ViewPetSkill read afterwards.
	/// </summary>
	private void SetPetInfo()
	{
		temp_level = SaveLoadManager.Instance.GetPetLevel( select_char );
		temp_pettype = SaveLoadManager.Instance.GetPetType( select_char );
		temp_grade = SaveLoadManager.Instance.GetPetGrade( select_char );
		// For the "jjuguri" grade, no element icon is set.
		if ( temp_grade != "jjuguri" )
		{
			menuMng.mng_viewwindow.SetSmallIcon( "iller", DataBase.Instance.petInfoList[temp_pettype + temp_grade].elemental, 1f );
		}
		// For a pet of type T, grade G and level L, the stat key is "TG_L"; ViewPetSkill reuses
		// it.
		now_name = temp_pettype + temp_grade + "_" + temp_level;

		menuMng.mng_viewwindow.SetSkillBtn( true, true, false ); // 한개는 그 한개는 빠진다.

		menuMng.mng_viewwindow.SetTitle(DataBase.Instance.GetText( "petInfo_title", temp_pettype + temp_grade) + " " + Language.Instance.GetText(43) + " "  + temp_level);
		
		// Unlike SetCharInfo, the fractions are summed first and applied once. For example, base
		// power 200 with per 0.2 gives 240, shown as "240 (+20.00%)".
		float tempValue = DataBase.Instance.petStatList[now_name ].power;
		float per = 0;
		if (SaveLoadManager.Instance.myGuildSkill.ContainsKey("petattackper"))
			per += DataBase.Instance.FindGuileSkillValue("petattackper");
		per += SaveLoadManager.Instance.GetDecoStat("pet_power");
		tempValue+= tempValue * per;
		if ( DataBase.Instance.petInfoList[temp_pettype + temp_grade].attackType == "p" )
		{
			menuMng.mng_viewwindow.SetInfoIcon( 0, "infoicon_power", string.Empty, 0.8f );
			menuMng.mng_viewwindow.SetInfoTitle( 0, Language.Instance.GetText(1200) );
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoIcon( 0, "infoicon_mpower", string.Empty, 0.8f );
			menuMng.mng_viewwindow.SetInfoTitle( 0, Language.Instance.GetText(1219) );
		}
		if (per == 0)
		{
			menuMng.mng_viewwindow.SetInfoValue( 0, tempValue.ToString() );		
		}
		else
		{
			menuMng.mng_viewwindow.SetInfoValue( 0, tempValue.ToString() + " (" + (per>0? "+":"-") + string.Format("{0:F2}", per*100) +"%)");	
		}




		menuMng.mng_viewwindow.SetInfoIcon( 1, "infoicon_attackspeed", string.Empty, 0.8f );
		menuMng.mng_viewwindow.SetInfoTitle( 1, Language.Instance.GetText(1203) );
		menuMng.mng_viewwindow.SetInfoValue( 1, DataBase.Instance.petStatList[now_name].attackspeed.ToString() );

		menuMng.mng_viewwindow.SetInfoIcon( 2, "infoicon_attackrange", string.Empty, 0.8f );
		menuMng.mng_viewwindow.SetInfoTitle( 2, Language.Instance.GetText(161) );
		menuMng.mng_viewwindow.SetInfoValue( 2, DataBase.Instance.petStatList[now_name].range.ToString());


		menuMng.mng_viewwindow.SetInfoIcon( 3, "infoicon_skill", string.Empty, 0.8f );
		menuMng.mng_viewwindow.SetInfoTitle( 3, Language.Instance.GetText(1234) );
		menuMng.mng_viewwindow.SetInfoValue( 3, DataBase.Instance.GetText("petInfo_attackname", temp_pettype + temp_grade ) );
		menuMng.mng_viewwindow.SetInfoIcon( 4, "infoicon_skill", string.Empty, 0.8f );
		menuMng.mng_viewwindow.SetInfoTitle( 4, Language.Instance.GetText(1235) ); 
		menuMng.mng_viewwindow.SetInfoValue( 4, DataBase.Instance.GetText("petInfo_skillname", temp_pettype + temp_grade ) );
		// Skill buttons 0 and 1 show rows 3 and 4 and call ViewPetSkill by name.
		menuMng.mng_viewwindow.SetSkillBtnInfo( 0, 3, this.gameObject, "ViewPetSkill" );
		menuMng.mng_viewwindow.SetSkillBtnInfo( 1, 4, this.gameObject, "ViewPetSkill" );

		menuMng.mng_viewwindow.SetBigImg( "iller", "iller_pet_" + temp_pettype + temp_grade );

	}

	/// <summary>
	/// Reads temp_pettype, temp_grade and now_name from the last SetPetInfo call. The story text
	/// holds capital-letter placeholders: A and B are replaced by the raw ratio, and Z and S by the
	/// ratio times 100 (attackper 0.15 gives "0.15" and "15"). C and K do the same for skillper2.
	/// </summary>
	void ViewPetSkill( GameObject g )
	{
		AudioManager.Instance.Play( 9 );
		
		if ( g.name == "skillbtn_0" )
		{
			tempStr = DataBase.Instance.GetText("petInfo_attackstory", temp_pettype + temp_grade);
			// string.Replace is case-sensitive and replaces every occurrence of the capital letter
			// anywhere in the text.
			tempStr = tempStr.Replace("A", DataBase.Instance.petStatList[now_name].attackper.ToString());
			tempStr = tempStr.Replace("Z", (DataBase.Instance.petStatList[now_name].attackper*100).ToString());
			menuMng.mng_viewwindow.SetSkillInfo( 0, tempStr  );
		}
		else
		{
			tempStr = DataBase.Instance.GetText("petInfo_skillstory", temp_pettype + temp_grade );
			tempStr = tempStr.Replace("B", DataBase.Instance.petStatList[now_name].skillper.ToString());
			tempStr = tempStr.Replace("S", (DataBase.Instance.petStatList[now_name].skillper*100).ToString());
			tempStr = tempStr.Replace("C", DataBase.Instance.petStatList[now_name].skillper2.ToString());
			tempStr = tempStr.Replace("K", (DataBase.Instance.petStatList[now_name].skillper2*100).ToString());
			menuMng.mng_viewwindow.SetSkillInfo( 1, tempStr );
		}
	}

	/// <summary>
	/// Maps the three skill button names to their text keys; any other button name changes nothing.
	/// </summary>
	void ViewCharSkill( GameObject g )
	{
		AudioManager.Instance.Play( 9 );
		
		if ( g.name == "skillbtn_0" )
		{
			menuMng.mng_viewwindow.SetSkillInfo( 0, DataBase.Instance.GetText("charInfo_normalskill", select_char) );
		}
		else if ( g.name == "skillbtn_1" )
		{
			menuMng.mng_viewwindow.SetSkillInfo( 1, DataBase.Instance.GetText("charInfo_skillinfo1", select_char) );
		}
		else if ( g.name == "skillbtn_2" )
		{
			menuMng.mng_viewwindow.SetSkillInfo( 2, DataBase.Instance.GetText("charInfo_skillinfo2", select_char) );
		}
	}

	/// <summary>
	/// Hides all four overlay parts, leaving only the base panel.
	/// </summary>
	private void InvenClose()
	{
		AudioManager.Instance.Play( 72 );

		inven_back.SetActive(false);
		inven_char.SetActive(false);
		inven_menu.SetActive(false);
		inven_pet.SetActive(false);
	}

	/// <summary>
	/// StopAllCoroutines only stops coroutines started on this component; the save coroutines run
	/// on SaveLoadManager.Instance and go on after the panel closes.
	/// </summary>
	public void Close()
	{
		StopAllCoroutines();
		menuMng.CloseBigPanel(gameObject);
	}

	/// <summary>
	/// Redraws both slot headers, then destroys and rebuilds every tab list from petInven,
	/// resetting the petindex counters so positions start from 0 again.
	/// </summary>
	private void Init_Pet()
	{
		select_pet = SaveLoadManager.Instance.GetEquipPet(0);
		// An empty slot shows the create picture and the "equip" label, and its view button is
		// hidden.
		if ( select_pet == string.Empty )
		{
			label_btn_pet[0].text = Language.Instance.GetText(57);
			img_pet[0].spriteName = "iller_pet_create";
			label_petlevel[0].text = string.Empty;
			pet_view[0].SetActive(false);
		}
		else
		{
			label_btn_pet[0].text = Language.Instance.GetText(56);
			pet_view[0].SetActive(true);
			// Grade "jjuguri" uses a fixed picture name; other pets use type plus grade.
			if ( SaveLoadManager.Instance.GetPetGrade( select_pet ) == "jjuguri" )
			{
				img_pet[0].spriteName = "iller_pet_jjugurijjuguri";
			}
			else
			{
				img_pet[0].spriteName = "iller_pet_" + SaveLoadManager.Instance.GetPetType(select_pet) + SaveLoadManager.Instance.GetPetGrade(select_pet);
			}
			label_petlevel[0].text = Language.Instance.GetText(43) + " " + SaveLoadManager.Instance.GetPetLevel( select_pet );
		}

		select_pet = SaveLoadManager.Instance.GetEquipPet(1);
		if ( select_pet == string.Empty )
		{
			label_btn_pet[1].text = Language.Instance.GetText(57);
			pet_view[1].SetActive(false);
			img_pet[1].spriteName = "iller_pet_create";
			label_petlevel[1].text = string.Empty;
		}
		else
		{
			label_btn_pet[1].text = Language.Instance.GetText(56);
			pet_view[1].SetActive(true);
			if ( SaveLoadManager.Instance.GetPetGrade( select_pet ) == "jjuguri" )
			{
				img_pet[1].spriteName = "iller_pet_jjugurijjuguri";
			}
			else
			{
				img_pet[1].spriteName = "iller_pet_" + SaveLoadManager.Instance.GetPetType(select_pet) + SaveLoadManager.Instance.GetPetGrade(select_pet);
			}
			label_petlevel[1].text = Language.Instance.GetText(43) + " " + SaveLoadManager.Instance.GetPetLevel( select_pet );
		}

		for ( int i=0; i<petindex.Length; i++ )
			petindex[i] = 0;
		
		// All existing entries in the five roots are destroyed before new ones are cloned. Destroy
		// takes effect at the end of the frame.
		for ( int i=0; i<root_pet.Length; i++ )
		{
			foreach ( Transform tr in root_pet[i].transform )
			{
				Destroy( tr.gameObject );
			}
		}

		// The lists are built in four passes: normal pets into their element tab, "jjuguri" pets
		// into every element tab, normal pets into the all tab, and "jjuguri" pets into the all
		// tab. "jjuguri" entries therefore always come after the normal ones.
		petselectstate = 0;
		
		foreach ( KeyValuePair<string, SaveLoadManager._tagPetInven> pets in SaveLoadManager.Instance.petInven )
		{	
			// Maps the pet's type to its tab index; petselectstate is not reset for each pet.
			switch ( pets.Value.type )
			{
			case "air" :
				petselectstate = PET_AIR;
				break;
			case "earth" :
				petselectstate = PET_EARTH;
				break;
			case "water" :
				petselectstate = PET_WATER;
				break;
			case "fire" :
				petselectstate = PET_FIRE;
				break;
			}
			
			// 주구리는 여기 별로 처리
			if ( pets.Value.grade == "jjuguri" )
			{
				continue;
			}

			// Each entry is named by the pet's inventory key. ViewPet, SelectPet and ReleasePet
			// read it through g.transform.parent.name, and RefreshPet finds it with Find(key).
			tempObj = (GameObject)Instantiate( prefab_inven );
			tempObj.name = pets.Key;
			tempTrans = tempObj.transform;
			tempTrans.parent = root_pet[petselectstate].transform;
			// Entries sit 220 units apart, so the third entry in a tab lands at x = 440.
			tempTrans.localPosition = new Vector3(220 * petindex[petselectstate], 0, 0);
			tempTrans.localScale = Vector3.one;

			now_name = pets.Value.type + pets.Value.grade;
			
			// 체크표시 가지기
			if ( SaveLoadManager.Instance.GetEquipPet(0) == pets.Key || SaveLoadManager.Instance.GetEquipPet(1) == pets.Key )
			{
				tempTrans.Find("icon_check").gameObject.SetActive(true);
			}
			else
			{
				tempTrans.Find("icon_check").gameObject.SetActive(false);
			}
			
			
			tempTrans.Find("img").GetComponent<UISprite>().spriteName = "iller_pet_" + now_name;
			tempTrans.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			
			tempTrans.Find("label_level").GetComponent<UILabel>().text = Language.Instance.GetText(43) + " " + SaveLoadManager.Instance.GetPetLevel( pets.Key );
			
			// An equipped pet's button releases it (ReleasePet); any other pet's button equips it
			// (SelectPet) into the slot chosen in ChangePet.
			if ( SaveLoadManager.Instance.GetEquipPet(0) == pets.Key || SaveLoadManager.Instance.GetEquipPet(1) == pets.Key )
			{
				tempTrans.Find("btn").Find("label_btn").GetComponent<UILabel>().text = Language.Instance.GetText(228);
				tempTrans.Find("btn").GetComponent<UIButtonMessage>().target = this.gameObject;
				tempTrans.Find("btn").GetComponent<UIButtonMessage>().functionName = "ReleasePet";
			}
			else
			{
				tempTrans.Find("btn").Find("label_btn").GetComponent<UILabel>().text = Language.Instance.GetText(57);
				tempTrans.Find("btn").GetComponent<UIButtonMessage>().target = this.gameObject;
				tempTrans.Find("btn").GetComponent<UIButtonMessage>().functionName = "SelectPet";
			}
			
			
			tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().target = this.gameObject;
			tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().functionName = "ViewPet";
			
			petindex[petselectstate] += 1;
		}

		foreach( KeyValuePair<string, SaveLoadManager._tagPetInven> pets in SaveLoadManager.Instance.petInven )
		{	
			if ( pets.Value.grade != "jjuguri" )
			{
				continue;
			}

			// The same "jjuguri" pet is cloned into each of the four element tabs, so one key can
			// match entries under several roots.
			for ( int i=1 ; i<=4; i++ )
			{	
				tempTrans = root_pet[i].transform.Find(pets.Key);

				tempObj = (GameObject)Instantiate( prefab_inven );
				tempObj.name = pets.Key;
				tempTrans = tempObj.transform;
				tempTrans.parent = root_pet[i].transform;
				
				if ( SaveLoadManager.Instance.GetEquipPet(0) == pets.Key || SaveLoadManager.Instance.GetEquipPet(1) == pets.Key )
				{
					tempTrans.Find("icon_check").gameObject.SetActive(true);
				}
				else
				{
					tempTrans.Find("icon_check").gameObject.SetActive(false);
				}
				
				tempTrans.localPosition = new Vector3(220 * petindex[i], 0, 0);
				tempTrans.localScale = Vector3.one;

				now_name = "jjugurijjuguri";
			
				
				tempTrans.Find("img").GetComponent<UISprite>().spriteName = "iller_pet_" + now_name;
				tempTrans.Find("img").GetComponent<UISprite>().MakePixelPerfect();
				
				tempTrans.Find("label_level").GetComponent<UILabel>().text = Language.Instance.GetText(43) + " " + SaveLoadManager.Instance.GetPetLevel( pets.Key );
				
				if ( SaveLoadManager.Instance.GetEquipPet(0) == pets.Key || SaveLoadManager.Instance.GetEquipPet(1) == pets.Key )
				{
					tempTrans.Find("btn").Find("label_btn").GetComponent<UILabel>().text = Language.Instance.GetText(228);
					tempTrans.Find("btn").GetComponent<UIButtonMessage>().target = this.gameObject;
					tempTrans.Find("btn").GetComponent<UIButtonMessage>().functionName = "ReleasePet";
				}
				else
				{
					tempTrans.Find("btn").Find("label_btn").GetComponent<UILabel>().text = Language.Instance.GetText(57);
					tempTrans.Find("btn").GetComponent<UIButtonMessage>().target = this.gameObject;
					tempTrans.Find("btn").GetComponent<UIButtonMessage>().functionName = "SelectPet";
				}
				
				
				tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().target = this.gameObject;
				tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().functionName = "ViewPet";
				
				petindex[i] += 1;
			}
		}

		// 전체 탭
		foreach ( KeyValuePair<string, SaveLoadManager._tagPetInven> pets in SaveLoadManager.Instance.petInven )
		{	
			petselectstate = PET_ALL;
			
			// 주구리는 여기 별로 처리
			if ( pets.Value.grade == "jjuguri")
			{
				continue;
			}
			
			tempObj = (GameObject)Instantiate( prefab_inven );
			tempObj.name = pets.Key;
			tempTrans = tempObj.transform;
			tempTrans.parent = root_pet[petselectstate].transform;
			tempTrans.localPosition = new Vector3(220 * petindex[petselectstate], 0, 0);
			tempTrans.localScale = Vector3.one;

			now_name = pets.Value.type + pets.Value.grade;
			
			// 체크표시 가지기
			if ( SaveLoadManager.Instance.GetEquipPet(0) == pets.Key || SaveLoadManager.Instance.GetEquipPet(1) == pets.Key )
			{
				tempTrans.Find("icon_check").gameObject.SetActive(true);
			}
			else
			{
				tempTrans.Find("icon_check").gameObject.SetActive(false);
			}
			
			
			tempTrans.Find("img").GetComponent<UISprite>().spriteName = "iller_pet_" + now_name;
			tempTrans.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			
			tempTrans.Find("label_level").GetComponent<UILabel>().text = Language.Instance.GetText(43) + " " + SaveLoadManager.Instance.GetPetLevel( pets.Key );
			
			if ( SaveLoadManager.Instance.GetEquipPet(0) == pets.Key || SaveLoadManager.Instance.GetEquipPet(1) == pets.Key )
			{
				tempTrans.Find("btn").Find("label_btn").GetComponent<UILabel>().text = Language.Instance.GetText(228);
				tempTrans.Find("btn").GetComponent<UIButtonMessage>().target = this.gameObject;
				tempTrans.Find("btn").GetComponent<UIButtonMessage>().functionName = "ReleasePet";
			}
			else
			{
				tempTrans.Find("btn").Find("label_btn").GetComponent<UILabel>().text = Language.Instance.GetText(57);
				tempTrans.Find("btn").GetComponent<UIButtonMessage>().target = this.gameObject;
				tempTrans.Find("btn").GetComponent<UIButtonMessage>().functionName = "SelectPet";
			}
			
			
			tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().target = this.gameObject;
			tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().functionName = "ViewPet";
			
			petindex[petselectstate] += 1;
		}
		
		foreach( KeyValuePair<string, SaveLoadManager._tagPetInven> pets in SaveLoadManager.Instance.petInven )
		{	
			if ( pets.Value.grade != "jjuguri" )
			{
				continue;
			}

			tempTrans = root_pet[PET_ALL].transform.Find(pets.Key);
										  
			tempObj = (GameObject)Instantiate( prefab_inven );
			tempObj.name = pets.Key;
			tempTrans = tempObj.transform;
			tempTrans.parent = root_pet[PET_ALL].transform;
			
			if ( SaveLoadManager.Instance.GetEquipPet(0) == pets.Key || SaveLoadManager.Instance.GetEquipPet(1) == pets.Key )
			{
				tempTrans.Find("icon_check").gameObject.SetActive(true);
			}
			else
			{
				tempTrans.Find("icon_check").gameObject.SetActive(false);
			}
			
			tempTrans.localPosition = new Vector3(220 * petindex[PET_ALL], 0, 0);
			tempTrans.localScale = Vector3.one;

			now_name = "jjugurijjuguri";
		
			
			tempTrans.Find("img").GetComponent<UISprite>().spriteName = "iller_pet_" + now_name;
			tempTrans.Find("img").GetComponent<UISprite>().MakePixelPerfect();
			
			tempTrans.Find("label_level").GetComponent<UILabel>().text = Language.Instance.GetText(43) + " " + SaveLoadManager.Instance.GetPetLevel( pets.Key );
			
			if ( SaveLoadManager.Instance.GetEquipPet(0) == pets.Key || SaveLoadManager.Instance.GetEquipPet(1) == pets.Key )
			{
				tempTrans.Find("btn").Find("label_btn").GetComponent<UILabel>().text = Language.Instance.GetText(228);
				tempTrans.Find("btn").GetComponent<UIButtonMessage>().target = this.gameObject;
				tempTrans.Find("btn").GetComponent<UIButtonMessage>().functionName = "ReleasePet";
			}
			else
			{
				tempTrans.Find("btn").Find("label_btn").GetComponent<UILabel>().text = Language.Instance.GetText(57);
				tempTrans.Find("btn").GetComponent<UIButtonMessage>().target = this.gameObject;
				tempTrans.Find("btn").GetComponent<UIButtonMessage>().functionName = "SelectPet";
			}
			
			
			tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().target = this.gameObject;
			tempTrans.Find("icon_view").GetComponent<UIButtonMessage>().functionName = "ViewPet";
			
			petindex[PET_ALL]++;

		}  
		

	}

	/// <summary>
	/// Handler for the view button on a slot header: parent "pet0" chooses slot 0, and any other
	/// name chooses slot 1. The key is copied into select_char because SetPetInfo reads it from
	/// there.
	/// </summary>
	private void ViewOutPet( GameObject g )
	{
		if ( g.transform.parent.name == "pet0" )
		{
			select_pet = SaveLoadManager.Instance.GetEquipPet(0);
		}
		else
		{
			select_pet = SaveLoadManager.Instance.GetEquipPet(1);
		}
		menuMng.mng_viewwindow.Init();
		menuMng.mng_viewwindow.SetBBSType( "pet", SaveLoadManager.Instance.GetPetType(select_pet) + SaveLoadManager.Instance.GetPetGrade(select_pet) );
		menuMng.mng_viewwindow.SetViewType( "info");
		select_char = select_pet;
		SetPetInfo();
		menuMng.mng_viewwindow.SetInfo( "scroll", DataBase.Instance.GetText( "petInfo_story", temp_pettype + temp_grade), default(Color));

	}

	/// <summary>
	/// Fills the main character area and the four character picker rows from the character selected
	/// in the save.
	/// </summary>
	private void Init_Char()
	{
		select_char = SaveLoadManager.Instance.GetSelectChar();

		label_info.text = DataBase.Instance.GetText("charInfo_story", select_char);
		// The scroll view is reset so the new story text starts at the top.
		label_info.transform.parent.GetComponent<UIScrollView>().InvokeReset(null, 0f);

		img_char.spriteName = "iller_char_" + select_char;
		img_char.MakePixelPerfect();

		// Only the four listed keys set the name label; any other key leaves the previous name in
		// place.
		switch( select_char )
		{
		case "hark" :
			label_charname.text = DataBase.Instance.GetText("charInfo_name", "hark");
			break;
		case "frank" :
			label_charname.text = DataBase.Instance.GetText("charInfo_name", "frank");
			break;
		case "miho" :
			label_charname.text = DataBase.Instance.GetText("charInfo_name", "miho");
			break;
		case "drain" :
			label_charname.text = DataBase.Instance.GetText("charInfo_name", "drain");
			break;
		}

		label_charlevel.text = SaveLoadManager.Instance.GetCharLevel(select_char).ToString();

		for ( int i=0; i<4; i++ )
		{
			root_char[i].transform.Find("label_level").GetComponent<UILabel>().text = Language.Instance.GetText(43) + " " + SaveLoadManager.Instance.GetCharLevel( root_char[i].name );
			// Level 0 means the character is not owned: the row shows the "not" label, and its
			// button is greyed out and has its collider turned off so it cannot be clicked.
			if ( SaveLoadManager.Instance.GetCharLevel( root_char[i].name ) == 0 )
			{
				root_char[i].transform.Find("label_not").gameObject.SetActive(true);
				root_char[i].transform.Find("label_not").GetComponent<UILabel>().text = Language.Instance.GetText(305);
				root_char[i].transform.Find("btn").GetComponent<UISprite>().spriteName = "btn_small_off";
				root_char[i].transform.Find("btn").GetComponent<BoxCollider>().enabled = false;
			}
			else
			{
				root_char[i].transform.Find("label_not").gameObject.SetActive(false);
				root_char[i].transform.Find("label_not").GetComponent<UILabel>().text = Language.Instance.GetText(305);
				root_char[i].transform.Find("btn").GetComponent<UISprite>().spriteName = "btn_small_blue_on";
				root_char[i].transform.Find("btn").GetComponent<BoxCollider>().enabled = true;
			}
		}

	}


	/// <summary>
	/// Equips the clicked pet into slot select_petnum after three checks, each of which shows a
	/// popup and stops: the pet has level 0, the pet is already in either slot, or the other slot's
	/// pet has the same type. So the two equipped pets never share a type.
	/// </summary>
	void SelectPet( GameObject g )
	{
		AudioManager.Instance.Play( 9 );

		select_pet = g.transform.parent.name;
		
		temppet0 = SaveLoadManager.Instance.GetEquipPet(0);
		temppet1 = SaveLoadManager.Instance.GetEquipPet(1);
		
		if ( SaveLoadManager.Instance.GetPetLevel( select_pet ) == 0 )
		{
			menuMng.OpenPopupWindow( Language.Instance.GetText(203) );
			return;
		}
		
		if ( select_petnum == 0 )
		{
			if ( ( temppet0 != string.Empty && temppet0 == select_pet ) || ( temppet1 != string.Empty && temppet1 == select_pet ) )
			{
				menuMng.OpenPopupWindow( Language.Instance.GetText(244) );
				return;
			}
			if ( SaveLoadManager.Instance.GetPetType(temppet1) == SaveLoadManager.Instance.GetPetType( select_pet ) )
			{
				// 다른 슬롯에 비슷한 속성을 가지고 있어서 안됨
				menuMng.OpenPopupWindow( Language.Instance.GetText(245) );
				return;
			}
		}
		if ( select_petnum == 1 )
		{
			if ( ( temppet0 != string.Empty && temppet0 == select_pet ) || ( temppet1 != string.Empty && temppet1 == select_pet ) )
			{
				menuMng.OpenPopupWindow( Language.Instance.GetText(244) );
				return;
			}
			if ( SaveLoadManager.Instance.GetPetType(temppet0) == SaveLoadManager.Instance.GetPetType( select_pet ) )
			{
				menuMng.OpenPopupWindow( Language.Instance.GetText(245) );
				return;
			}
		}
		// The slot's current pet is captured before the save, so RefreshPet can clear its check
		// mark. RefreshPet runs as the coroutine's callback.
		beforepet = SaveLoadManager.Instance.GetEquipPet( select_petnum );
		SaveLoadManager.Instance.StartCoroutine( SaveLoadManager.Instance.SetEquipPet( select_petnum, select_pet, RefreshPet ) );
	}

	/// <summary>
	/// Finds which slot holds the clicked pet and saves that slot as empty. If neither slot holds
	/// it, select_petnum is -1 and nothing is saved.
	/// </summary>
	void ReleasePet( GameObject g )
	{
		AudioManager.Instance.Play( 9 );

		select_pet = g.transform.parent.name;
		
		if ( SaveLoadManager.Instance.GetEquipPet(0) == select_pet )
		{
			select_petnum = 0;
		}
		else if ( SaveLoadManager.Instance.GetEquipPet(1) == select_pet )
		{
			select_petnum = 1;
		}
		else
		{
			select_petnum = -1;
		}
		
		if ( select_petnum != -1 )
		{
			beforepet =  SaveLoadManager.Instance.GetEquipPet( select_petnum );
			SaveLoadManager.Instance.StartCoroutine( SaveLoadManager.Instance.SetEquipPet( select_petnum, string.Empty, RefreshPet ) );
			// The header label switches to "equip" right away; RefreshPet sets it again once the
			// save completes.
			label_btn_pet[select_petnum].text = Language.Instance.GetText(57);
		}
	}

	/// <summary>
	/// Save callback for SelectPet and ReleasePet. It reads the slot's new pet, moves the check
	/// mark from beforepet to that pet in all five roots (a key can appear in several), redraws the
	/// slot header, refreshes stage info and closes the overlay.
	/// </summary>
	private void RefreshPet()
	{
		select_pet = SaveLoadManager.Instance.GetEquipPet( select_petnum );
		for ( int i=0; i<root_pet.Length; i++ )
		{
			if ( beforepet != string.Empty )
			{
				// Find returns null in tabs that do not list this pet, so the check is needed.
				tempTrans = root_pet[i].transform.Find( beforepet );
				if ( tempTrans != null )
				{
					tempTrans.Find("icon_check").gameObject.SetActive(false);
				}
			}
			
			if ( select_pet != string.Empty )
			{
				tempTrans = root_pet[i].transform.Find( select_pet );
				if ( tempTrans != null  )
				{
					tempTrans.Find("icon_check").gameObject.SetActive(true);
				}
			}
		}
		
		if ( select_pet != string.Empty )
		{
			pet_view[select_petnum].SetActive(true);
			img_pet[select_petnum].spriteName = "iller_pet_" + SaveLoadManager.Instance.GetPetType(select_pet) + SaveLoadManager.Instance.GetPetGrade(select_pet);
			label_petlevel[select_petnum].text = Language.Instance.GetText(43) + " " + SaveLoadManager.Instance.GetPetLevel( select_pet );
			label_btn_pet[select_petnum].text = Language.Instance.GetText(56);
		}
		else
		{
			img_pet[select_petnum].spriteName = "iller_pet_create";
			label_petlevel[select_petnum].text = string.Empty;
			label_btn_pet[select_petnum].text = Language.Instance.GetText(57);
			pet_view[select_petnum].SetActive(false);
		}
		
		menuMng.mng_stageinfo.SetMe();
		inven_back.SetActive(false);
	}
	
	/// <summary>
	/// The picture changes at once; the labels change in RefreshChar after SetSelectChar has saved
	/// the choice.
	/// </summary>
	void SelectChar( GameObject g )
	{
		select_char = g.transform.parent.name;
		
		inven_back.SetActive(false);
		img_char.spriteName = "iller_char_" + select_char;
		img_char.MakePixelPerfect();

		SaveLoadManager.Instance.StartCoroutine( SaveLoadManager.Instance.SetSelectChar( select_char, RefreshChar ) );

	}

	/// <summary>
	/// Save callback for SelectChar: redraws the name, level and story, then lets the menu manager
	/// and stage info update for the new character.
	/// </summary>
	private void RefreshChar()
	{

		switch( select_char )
		{
		case "hark" :
			label_charname.text = DataBase.Instance.GetText("charInfo_name", "hark");
			break;
		case "frank" :
			label_charname.text = DataBase.Instance.GetText("charInfo_name", "frank");
			break;
		case "miho" :
			label_charname.text = DataBase.Instance.GetText("charInfo_name", "miho");
			break;
		case "drain" :
			label_charname.text = DataBase.Instance.GetText("charInfo_name", "drain");
			break;
		}
		label_charlevel.text = SaveLoadManager.Instance.GetCharLevel(select_char).ToString();

		label_info.transform.parent.GetComponent<UIScrollView>().InvokeReset(null, 0f);
		label_info.text = DataBase.Instance.GetText("charInfo_story", select_char);
		
		menuMng.ChangeChar();

		menuMng.mng_stageinfo.SetMe();
	}
}
