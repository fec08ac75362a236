/*
 * Plain value type holding eight floats, four abli and four add values; the constructor copies its
 * eight arguments into them in order.
 */
using UnityEngine;

public struct _tagRuneStat {
	public float abli1;
	public float abli2;
	public float abli3;
	public float abli4;
	public float add1;
	public float add2;
	public float add3;
	public float add4;
	
	public _tagRuneStat(float _ab1, float _ab2, float _ab3, float _ab4, float _add1, float _add2, float _add3, float _add4)
	{
		this.abli1 = _ab1;
		this.abli2 = _ab2;
		this.abli3 = _ab3;
		this.abli4 = _ab4;
		this.add1 = _add1;
		this.add2 = _add2;
		this.add3 = _add3;
		this.add4 = _add4;
	}
}
