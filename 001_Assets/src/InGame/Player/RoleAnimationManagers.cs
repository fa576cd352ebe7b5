// The animation managers of the four roles: each harvests with its own tool and sound.

public class BlacksmithAM : VillageRoleAnimationManager
{
	/// <summary>
	/// The base class's Awake reads these names. It looks for the avatar child with exactly this
	/// name and loads Village/Sounds/Mining. If no child matches, harvestObject stays null and no
	/// tool is shown.
	/// </summary>
	protected override string harvestObjectName { get { return "Pickaxe"; } }
	protected override string harvestSoundName { get { return "Mining"; } }
}

public class CarpenterAM : VillageRoleAnimationManager
{
	protected override string harvestObjectName { get { return "Axe"; } }
	protected override string harvestSoundName { get { return "Chopping"; } }
}

/// <summary>
/// The class is spelt InnKeeperAM, unlike RoleEnum's Innkeeper. The base class uses only these two
/// strings.
/// </summary>
public class InnKeeperAM : VillageRoleAnimationManager
{
	protected override string harvestObjectName { get { return "Sickle"; } }
	protected override string harvestSoundName { get { return "Reaping"; } }
}

public class AlchemistAM : VillageRoleAnimationManager
{
	protected override string harvestObjectName { get { return "Basket"; } }
	protected override string harvestSoundName { get { return "Picking"; } }
}
