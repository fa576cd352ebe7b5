/*
 * Gives a player a role, chosen from an integer, and skins the avatar with textures for that role
 * and the chosen sex. It maps roles to their resource and produce item types and back, and handles
 * crafting. SetupRole caches the player and inventory that crafting needs; SetupSkinForLocalAvatar
 * only skins. Crafting starts a channel on the player, which calls back SuccessfulChanneling by
 * name to add the crafted item and remove the resources.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Role : MonoBehaviour 
{
	/*Be carefull if this enum colides with soemthign else. 
	 This enum has a dependency with the roles avatar model.Make shure to always add it 
	 at the end and as a new value. */
	private enum roleChannelingPossibilities {CRAFT};


	public GameObject avatarModel;
	public Mesh maleMesh;
	public Mesh femaleMesh;

	/// <summary>
	/// Looked up by role through roleSpecificContainer, which returns the first match, or null if
	/// the current role has none.
	/// </summary>
	public List<RoleSpecificContainer> roleContainers = new List<RoleSpecificContainer>();

	public playerSex playersex{get;set;}
	private CraftedObject latestCraftedObj;

	private bool _craftingObjects;

	private Player player;
	private VillageInventory inventory;

	private int resourceAmountUsedForcrafting;
	private Mesh avatarMesh;

	private RoleEnum _thisRole;

	/// <summary>
	/// Found again on every read, so it always follows the current thisRole.
	/// </summary>
	private RoleSpecificContainer roleSpecificContainer{ get {return roleContainers.Find(m => m.role == thisRole); } }

    /// <summary>
    /// Skins before caching the player, so the materials use the current playersex value.
    /// </summary>
    public void SetupRole(int i)
	{
		SetSkinBasedOnRole(i);
		player = GetComponent<Player>();
		inventory = player.GetComponent<VillageInventory>();
		avatarMesh = avatarModel.GetComponent<SkinnedMeshRenderer>().sharedMesh;
	}

	public void SetupSkinForLocalAvatar(int i)
	{
		SetSkinBasedOnRole(i);
		avatarMesh = avatarModel.GetComponent<SkinnedMeshRenderer>().sharedMesh;
	}

	/// <summary>
	/// Wraps the index by the number of roles: with 4 roles, 5 selects role index 1.
	/// </summary>
	private void SetSkinBasedOnRole(int i)
	{
		//Dont want the script to break from outside values
		thisRole = (RoleEnum)(i % Enum.GetNames(typeof(RoleEnum)).Length);
		SetAvatarMaterials(roleSpecificContainer);
	}

	public string GetRoleName() {
		return Local.STR[thisRole.ToString()];
	}

	/// <summary>
	/// Male and Female switch to their assigned meshes. Any other value keeps a fresh copy of the
	/// avatar's mesh. Materials are set again afterwards because the textures depend on the sex.
	/// </summary>
	public void SwitchSex(playerSex sex)
	{
		Mesh newMesh = Instantiate(avatarMesh) as Mesh;

		switch(sex)
		{
			case playerSex.Female : newMesh = femaleMesh; break;
			case playerSex.Male   : newMesh = maleMesh;  break;
			default: Debug.LogWarning("mesh not implemented"); break;
		}

		playersex = sex;
		avatarModel.GetComponent<SkinnedMeshRenderer>().sharedMesh = newMesh;
		SetAvatarMaterials(roleSpecificContainer);
	}

	/*
	 Will set a new texture to both his meshes.
	 */
	private void SetAvatarMaterials(RoleSpecificContainer rsc)
	{
		// Copies the first two materials (skin, then cloth) so that changing their textures leaves
		// the originals untouched. If the sex is neither value, the copies keep their existing
		// textures.
		Material skinMaterial = Instantiate(avatarModel.renderer.materials[0]) as Material;
		Material clothMaterial = Instantiate(avatarModel.renderer.materials[1]) as Material;


		//Switch materials depending on selected sex 0 is male.
		if(playersex == playerSex.Male)
		{
			skinMaterial.mainTexture  = rsc.maleSkinTexture;
			clothMaterial.mainTexture = rsc.maleClothesTexture;
		}
		else 
			if(playersex == playerSex.Female)
		{
			skinMaterial.mainTexture  = rsc.femaleSkinTexture;
			clothMaterial.mainTexture = rsc.femaleClothesTexture;
		}

		avatarModel.renderer.materials = new Material[] {skinMaterial, clothMaterial};
	}
	
	/// <summary>
	/// Crafts only when the inventory reports at least the required amount. The CRAFT id and the
	/// method name passed here come back to SuccessfulChanneling when the channel ends.
	/// </summary>
	private void StartCraftingObj(CraftedObject co)
	{
		int requiredResourcesToCreate = co.resourcesRequireToCreate;
		resourceAmountUsedForcrafting = inventory.FindResourceInInventory(co.resourceTypeRequiredToCraftThis, requiredResourcesToCreate);

		if(requiredResourcesToCreate <= resourceAmountUsedForcrafting)
		{
			latestCraftedObj = co;
			player.StartChanneling(this, co.channelTime, (int)roleChannelingPossibilities.CRAFT, "SuccessfulChanneling", playerActionAnimEnum.Produce);
		}
		else
		{
			Debug.Log("Need more resources");
		}
	}

	/// <summary>
	/// i is the channel id passed in by StartCraftingObj. Resources are removed only now, and the
	/// item added is the most recent object passed to StartCraftingObj.
	/// </summary>
	public void SuccessfulChanneling(int i)
	{
		Debug.Log("Crafting successfull!!");

		if(i == (int)roleChannelingPossibilities.CRAFT)
		{
			inventory.AddItemToInventory(latestCraftedObj);
			player.RemoveItemFromInventory(latestCraftedObj.resourceTypeRequiredToCraftThis, latestCraftedObj.resourcesRequireToCreate);
		}
		else
		{
			 Debug.LogWarning("Add case to role");
		}
	}

	public string getThisRolesResourceName
	{
		get
		{
			// Stays empty if the role has no case.
			string tempString = string.Empty;
			switch(thisRole)
			{
				case RoleEnum.Alchemist:
					tempString = Local.STR["resourceherb"];
					break;
				case RoleEnum.Blacksmith:
					tempString = Local.STR["resourceore"];
					break;
				case RoleEnum.Carpenter:
					tempString = Local.STR["resourcewood"];
					break;
				case RoleEnum.Innkeeper:
					tempString = Local.STR["resourcegrain"];
					break;
			}
			return tempString;
		}
	}

	public itemTypeEnum getRoleResource
	{
		get
		{
			// Stays None if the role has no case.
			itemTypeEnum id = itemTypeEnum.None;
			switch(thisRole)
			{
				case RoleEnum.Alchemist:
					id = itemTypeEnum.ResourceHERB;
					break;
				case RoleEnum.Blacksmith:
					id = itemTypeEnum.ResourceORE;
					break;
				case RoleEnum.Carpenter:
					id = itemTypeEnum.ResourceWOOD;
					break;
				case RoleEnum.Innkeeper:
					id = itemTypeEnum.ResourceGRAIN;
					break;
			}
			return id;
		}
	}

	public itemTypeEnum getRoleProduce
	{
		get
		{
			itemTypeEnum id = itemTypeEnum.None;
			
			switch(thisRole)
			{
				case RoleEnum.Alchemist:
					id = itemTypeEnum.ProduceHERB;
					break;
				case RoleEnum.Blacksmith:
					id = itemTypeEnum.ProduceORE;
					break;
				case RoleEnum.Carpenter:
					id = itemTypeEnum.ProduceWOOD;
					break;
				case RoleEnum.Innkeeper:
					id = itemTypeEnum.ProduceGRAIN;
					break;
			}
			return id;
		}
	}

	/// <summary>
	/// Draws again on every read, so two reads can return different items. The draw covers enum
	/// values 0 to 3 and repeats until it differs from the role's resource.
	/// </summary>
	public itemTypeEnum getNotRoleResource
	{
		get
		{
			itemTypeEnum itemToReturn = (itemTypeEnum)UnityEngine.Random.Range(0,4);

			while(itemToReturn == getRoleResource)
			{
				itemToReturn = (itemTypeEnum)UnityEngine.Random.Range(0,4);
			}

			return itemToReturn;
		}
	}

	/// <summary>
	/// Like getNotRoleResource, but it draws from enum values 4 to 7 and avoids the role's produce.
	/// </summary>
	public itemTypeEnum getNotRoleProduce
	{
		get
		{
			itemTypeEnum itemToReturn = (itemTypeEnum)UnityEngine.Random.Range(4,8);

			while(itemToReturn == getRoleProduce)
			{
				itemToReturn = (itemTypeEnum)UnityEngine.Random.Range(4,8);
			}
			
			return itemToReturn;
		}
	}

	/// <summary>
	/// Any item not matched above, including None, maps to Carpenter.
	/// </summary>
	public RoleEnum GetItemsRole(itemTypeEnum ite)
	{
		RoleEnum tempEnum ;

		if(ite == itemTypeEnum.ProduceGRAIN || ite == itemTypeEnum.ResourceGRAIN)
		{
			tempEnum = RoleEnum.Innkeeper;
		}
		else
			if(ite == itemTypeEnum.ProduceHERB || ite == itemTypeEnum.ResourceHERB)
		{
			tempEnum = RoleEnum.Alchemist;
		}
		else
			if(ite == itemTypeEnum.ProduceORE || ite == itemTypeEnum.ResourceORE)
		{
			tempEnum = RoleEnum.Blacksmith;
		}
		else
		{
			tempEnum = RoleEnum.Carpenter;
		}

		return tempEnum;
	}

	public RoleEnum thisRole
	{
		get { return _thisRole; }
		set { _thisRole = value; }
	}

	public bool craftingObjects
	{
		get
		{
			return _craftingObjects;
		}
		
		set { _craftingObjects = value; }	
	}
}

/*
Container used by role, to get the right skins dependig om role, selected to portray
 */
[Serializable]
public class RoleSpecificContainer
{
	/// <summary>
	/// Matched against thisRole when choosing which textures to apply.
	/// </summary>
	public RoleEnum role;
	public Texture2D maleSkinTexture;
	public Texture2D maleClothesTexture;

	public Texture2D femaleSkinTexture;
	public Texture2D femaleClothesTexture;
}
