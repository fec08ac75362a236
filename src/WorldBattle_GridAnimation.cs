/*
 * Blinks the grid objects, plus the island objects when requested, on and off every 0.3 seconds
 * while active. SetGridAni starts or stops the GridAni coroutine by its string name and hides
 * everything when stopping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldBattle_GridAnimation : MonoBehaviour {

	public GameObject[] gridObj;
	public GameObject[] islandObj;

	bool isAni = false;

	bool isIsland = false;
	
	// Use this for initialization
	void Start () {
		for( int i = 0; i < gridObj.Length ; ++i )
		{
			gridObj[i].SetActive( false );
		}
		
		for( int i = 0; i < islandObj.Length ; ++i )
		{
			islandObj[i].SetActive( false );
		}
		
	}
	
	public void SetGridAni( bool life , bool island = false)
	{

		isIsland = island;

		// Repeated calls with the same state return early, so the coroutine never runs twice, but
		// the island argument still updates the flag that the running loop reads each cycle.
		if( isAni == life )
		{
			return;
		}

		isAni = life;

		if( life )
		{
			StartCoroutine( "GridAni" );
		}
		else
		{
			StopCoroutine( "GridAni" );	
			for( int i = 0; i < gridObj.Length ; ++i )
			{
				gridObj[i].SetActive( false );
			}
			
			for( int i = 0; i < islandObj.Length ; ++i )
			{
				islandObj[i].SetActive( false );
			}
		}
	}
	

	public IEnumerator GridAni()
	{
		while(true)
		{
			for( int i = 0; i < gridObj.Length ; ++i )
			{
				gridObj[i].SetActive( true );
			}

			if( isIsland )
			{
				for( int i = 0; i < islandObj.Length ; ++i )
				{
					islandObj[i].SetActive( true );
				}
			}
			
			yield return new WaitForSeconds( 0.3f );

			for( int i = 0; i < gridObj.Length ; ++i )
			{
				gridObj[i].SetActive( false );
			}
			
			for( int i = 0; i < islandObj.Length ; ++i )
			{
				islandObj[i].SetActive( false );
			}
			
			yield return new WaitForSeconds( 0.3f );
		}
	}

}
