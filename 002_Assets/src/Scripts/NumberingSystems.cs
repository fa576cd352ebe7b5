using UnityEngine;

/*An enum for each pt value*/
public enum PointLocation {
	Left, Right, On
}

/*An enum for the available Numbering Systems*/
public enum NumberingSchemes {
	AToZ, ZeroToZ
}

/*An enum for the available Number Bases*/
public enum NumberBases : int{
	Binary = 2,
	Octal = 8,
	Decimal = 10,
	Hexadecimal = 16
}
