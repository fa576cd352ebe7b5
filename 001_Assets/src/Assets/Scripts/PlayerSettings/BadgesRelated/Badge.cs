/*
 * Shows an achievement badge whose mesh and material come from achivementType. The enum value
 * minus one picks the mesh by its remainder mod 5 and the material by its quotient by 5. Awake
 * applies both, so the badge starts with its medal material. Setting unlocked to false swaps in
 * inactiveMaterial, and setting it to true restores the medal material. The string properties read
 * Local.STR with keys built from the enum name.
 */
using UnityEngine;

public class Badge : MonoBehaviour
{
	public Mesh medalOneMesh, medalTwoMesh, medalThreeMesh, medalFourMesh, medalFiveMesh;
	public Material medalOneMat, medalTwoMat, medalThreeMat, medalFourMat, medalFiveMat;
	public Material inactiveMaterial;
	
	public playerAchivement achivementType;
	
	public Mesh badgeMesh { get; private set; }
	public MeshRenderer meshRenderer { get; private set; }

	public bool unlockedByTeacher = false;
	private bool _unlocked = false;
	public bool unlocked{
		get { return _unlocked; }
		set 
		{
			if(value)
			{
				SetMedalMaterial(achivementType);
			}
			else
			{
				SetMedalMaterialInactive();
			}
			_unlocked = value;
		}
	}

	void Awake()
	{
		// Captured before SetMedalMesh replaces the filter's mesh, so it is kept when the
		// remainder falls outside 0 to 4.
		badgeMesh = GetComponent<MeshFilter>().mesh;
		meshRenderer = GetComponent<MeshRenderer>();
		
		SetMedalMesh(achivementType);
		SetMedalMaterial(achivementType);
	}

	protected void SetMedalMesh(playerAchivement pa)
	{
		Mesh tempMedalMesh = badgeMesh;
		
		int level = (int)pa;
		// For value 7, (7-1)%5 is 1, giving medalTwoMesh; for value 0 the C# remainder is -1, so
		// the default keeps the current mesh.
		switch((level-1) % 5)
		{
		case 0:
			tempMedalMesh = medalOneMesh;
			break;
		case 1:
			tempMedalMesh = medalTwoMesh;
			break;
		case 2:
			tempMedalMesh = medalThreeMesh;
			break;
		case 3:
			tempMedalMesh = medalFourMesh;
			break;
		case 4:
			tempMedalMesh = medalFiveMesh;
			break;
		default:
			break;
		}
		
		GetComponent<MeshFilter>().mesh = tempMedalMesh;
	}
	
	protected void SetMedalMaterial(playerAchivement pa)
	{
		float level = (int)pa;
		// For value 7, floor(6/5) is 1, giving medalTwoMat; values above 25 or below 1 fall to the
		// default.
		int levelIndex = Mathf.FloorToInt((level-1)/5); //to get the palette level
		
		Material tempMedalMaterial = renderer.sharedMaterial;
		switch(levelIndex)
		{
		case 0:
			tempMedalMaterial = medalOneMat;
			break;
		case 1:
			tempMedalMaterial = medalTwoMat;
			break;
		case 2:
			tempMedalMaterial = medalThreeMat;
			break;
		case 3:
			tempMedalMaterial = medalFourMat;
			break;
		case 4:
			tempMedalMaterial = medalFiveMat;
			break;
		default:
			tempMedalMaterial = medalOneMat;
			break;
		}
		meshRenderer.materials = new Material[]{tempMedalMaterial};
	}
	
	protected void SetMedalMaterialInactive()
	{
		Material tempMedalMaterial = renderer.sharedMaterial;
		tempMedalMaterial = inactiveMaterial;

		meshRenderer.materials = new Material[]{tempMedalMaterial};
	}
	
	public string getLockedStatus{
		get{ return (unlocked)? Local.STR["badgeUnlocked"] : Local.STR["badgeLocked"]; }
	}
	
	public string getBadgeTitle{
		get{ return Local.STR[achivementType.ToString()+"_title"]; }
	}
	
	public string getBadgeDescription{
		get{ return Local.STR[achivementType.ToString()+"_description"]; }
	}
	
}
