/*
 * A village item holding a crafting cost, its resource type and the resulting item type.
 */
using UnityEngine;

public class CraftedObject : VillageItem
{
    public int resourcesRequireToCreate;
    public itemTypeEnum resourceTypeRequiredToCraftThis;
    public itemTypeEnum productCreatedFromCrafting;
}
