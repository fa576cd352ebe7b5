using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the player's avatar animations for harvesting and producing, shows the role's harvest tool while it
/// harvests and plays the role's harvest sound. Each role has its own tool and sound (AlchemistAM, BlacksmithAM,
/// CarpenterAM, InnKeeperAM): the tool is the avatar's child of that name, the sound is Village/Sounds/ of that name.
/// </summary>
public abstract class VillageRoleAnimationManager : MonoBehaviour
{
	public float harvestSoundDelay = 0.5f;

	protected Animation avatarAnimation;
	protected GameObject harvestObject;
	protected AudioClip harvestSound;

	private playerActionAnimEnum currentAnim;
	private float currentAnimTime;

	protected abstract string harvestObjectName { get; }
	protected abstract string harvestSoundName { get; }

	private string harvestSoundID
	{
		get { return "Harvest" + GetInstanceID(); }
	}

	protected virtual void Awake()
	{
		avatarAnimation = GetComponentInChildren<Animation>();
		foreach (Transform t in GetComponentsInChildren<Transform>(true))
		{
			if (t.name == harvestObjectName)
			{
				harvestObject = t.gameObject;
			}
		}
		harvestSound = Resources.Load("Village/Sounds/" + harvestSoundName, typeof(AudioClip)) as AudioClip;
		ActivateHarvestObject(false);
	}

	/// <summary>
	/// Plays the action's animation for the channel time, then the idle animation.
	/// </summary>
	public void PlayAnimAccesser(playerActionAnimEnum anim, float time)
	{
		currentAnim = anim;
		currentAnimTime = time;
		StopCoroutine("PlayAnimation");
		StartCoroutine("PlayAnimation");
	}

	private IEnumerator PlayAnimation()
	{
		ActivateHarvestObject(currentAnim == playerActionAnimEnum.Harvest);
		avatarAnimation.CrossFade(currentAnim.ToString());
		yield return new WaitForSeconds(currentAnimTime);
		ActivateHarvestObject(false);
		avatarAnimation.CrossFade(playerActionAnimEnum.Idle.ToString());
	}

	public void ActivateHarvestObject(bool active)
	{
		if (harvestObject != null)
		{
			harvestObject.SetActiveRecursively(active);
		}
	}

	private IEnumerator StartHarvestSound()
	{
		yield return new WaitForSeconds(harvestSoundDelay);
		AudioController.get.PlaySound(harvestSoundID, harvestSound, AudioController.Loop(true));
	}

	public void StopHarvestSound()
	{
		StopCoroutine("StartHarvestSound");
		AudioController.get.StopSound(harvestSoundID);
	}
}
