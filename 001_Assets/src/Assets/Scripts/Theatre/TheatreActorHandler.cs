/*
 * Builds the actors on stage from inspector setups and then applies group actions to them.
 * StartSetup sorts the setups, takes the first numberOfActorsRequiredForGame, creates each one
 * through CreateActor and gives it the initial, behind-curtains, forward and out-of-theatre
 * positions, which are worked out from this object's transform and per-slot lists. Awake must run
 * first, because it creates the actor list and the parent object. The remaining methods loop over
 * the private actor list to score, hit-test the mouse, reset roles, toggle GUI and selection, and
 * set game state. The same positions are drawn as gizmos in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

public class TheatreActorHandler : MonoBehaviour
{
    /// <summary>
    /// The list of actors in the game, set them in the inpector
    /// </summary>
    public List<ActorSetup> listOfActorsAvailable;
    /// <summary>
    /// StartSetup indexes listOfActorsAvailable up to this count, so it must not exceed that list's
    /// size.
    /// </summary>
    public int numberOfActorsRequiredForGame;
    public GameObject femaleActorPrefab;
    public GameObject maleActorPrefab;

    /// <summary>
    /// Looked up by gender and colour enum; a missing entry makes Find return null.
    /// </summary>
    public List<SkinContainer> _maleActorSkins;
    public List<ClothesContainer> _maleActorClothes;
    public List<SkinContainer> _femaleActorSkins;
    public List<ClothesContainer> _femaleActorClothes;

    /// <summary>
    /// Created in Awake; every instantiated actor is parented under it.
    /// </summary>
    private GameObject _charactersParent;

    /// <summary>
    /// All actors go here 
    /// </summary>
    public Vector3 outOfTheatrePos;

    /// <summary>
    /// Gizmo settings: green marks initial slots, red marks behind-curtains and out-of-theatre,
    /// blue marks forward, each at 0.4 alpha.
    /// </summary>
    private Vector3 cubeSize = new Vector3(0.1f, 0.1f, 0.1f);
    private Color initialColor = new Color(0, 1, 0, 0.4f);
    private Color behindCurtainsColor = new Color(1, 0, 0, 0.4f);
    private Color forwardColor = new Color(0, 0, 1, 0.4f);

    /// <summary>
    /// Where the actors are located when the game starts, don't start all at (0,0,0)
    /// </summary>
    public List<Vector3> initialPositions = new List<Vector3>
    {
        new Vector3(3.2f, 1.7f, 0f),
        new Vector3(2.25f, 1.7f, 0f),
        new Vector3(1.2f, 1.7f, 0f),
        new Vector3(0.2f, 1.7f, 0f),
        new Vector3(-0.75f, 1.7f, 0f),
        new Vector3(-1.8f, 1.7f, 0f),
        new Vector3(-2.7f, 1.7f, 0f)
    };

    /// <summary>
    /// The offset should be the same magnitude and sign.
    /// </summary>
    public List<Vector3> behindCurtainsOffset = new List<Vector3>()
    {
        new Vector3(0, 0, -1.8f),
        new Vector3(0, 0, -1.8f),
        new Vector3(0, 0, -1.8f),
        new Vector3(0, 0, -1.8f),
        new Vector3(0, 0, -1.8f),
        new Vector3(0, 0, -1.8f),
        new Vector3(0, 0, -1.8f)
    };

    /// <summary>
    /// After the gameState step forward, how many steps we should take forward.
    /// set the values in the inspector.
    /// </summary>
    public List<Vector3> forwardOffsets = new List<Vector3>()
    {
        new Vector3(0,0,1),
        new Vector3(0,0,1),
        new Vector3(0,0,1),
        new Vector3(0,0,1),
        new Vector3(0,0,1),
        new Vector3(0,0,1),
        new Vector3(0,0,1)
    };

    private List<Actor> _actors;
    /// <summary>
    /// Returns a new list, so callers cannot add or remove entries in the internal list, though the
    /// Actor objects themselves are shared.
    /// </summary>
    public List<Actor> Actors
    {
        get
        {
            List<Actor> listOfActors = new List<Actor>();
            listOfActors.AddRange(_actors);
            return listOfActors;
        }
    }

    /// <summary>
    /// Use me to somehow find and set up actors
    /// </summary>
    void Awake()
    {
        _actors = new List<Actor>();
        _charactersParent = new GameObject("Characters");
    }

    void OnDrawGizmos()
    {
        // Loops over initialPositions; the other lists are reached through getters, which return
        // Vector3.zero when a list is shorter.
        for (int i = 0; i < initialPositions.Count; i++)
        {
            Gizmos.color = initialColor;
            Gizmos.DrawCube(GetInitialPosition(i), cubeSize);
            Gizmos.color = behindCurtainsColor;
            Gizmos.DrawCube(GetBehindCurtainsPosition(i), cubeSize);
            Gizmos.color = forwardColor;
            Gizmos.DrawCube(GetForwardPosition(i), cubeSize);
        }
        Gizmos.color = behindCurtainsColor;
        Gizmos.DrawCube(GetOutOfTheatrePosition(), cubeSize);
    }

    public void SetupGuiStyle(GUIStyle bgStyle, GUIStyle ss, GUIStyle buttonstyle)
    {
    }

    #region Actors Positions

    /// <summary>
    /// Slots are local offsets added to this object's position. With the handler at (0,0,5), slot 0
    /// gives (3.2,1.7,5). An out-of-range slot gives the world origin, with no offset.
    /// </summary>
    private Vector3 GetInitialPosition(int pos)
    {
        if (pos >= initialPositions.Count)
        {
            return Vector3.zero;
        }
        else
        {
            return initialPositions[pos] + transform.position;
        }
    }

    /// <summary>
    /// With the handler at (0,0,5), slot 0 gives (3.2,1.7,3.2).
    /// </summary>
    private Vector3 GetBehindCurtainsPosition(int pos)
    {
        if (pos >= behindCurtainsOffset.Count)
        {
            return Vector3.zero;
        }
        else
        {
            return GetInitialPosition(pos) + behindCurtainsOffset[pos];
        }
    }

    /// <summary>
    /// With the handler at (0,0,5), slot 0 gives (3.2,1.7,6).
    /// </summary>
    private Vector3 GetForwardPosition(int pos)
    {
        if (pos >= forwardOffsets.Count)
        {
            return Vector3.zero;
        }
        else
        {
            return GetInitialPosition(pos) + forwardOffsets[pos];
        }
    }

    private Vector3 GetOutOfTheatrePosition()
    {
        return outOfTheatrePos;
    }

    #endregion

    #region Init & Setup Actors

    /// <summary>
    /// Start() on the final game, this should be called after all setups.
    /// </summary>
    public void StartSetup()
    {
        // Sorting first, then setting position to the loop index, renumbers the setups: positions
        // 2, 5 and 9 become 0, 1 and 2. This renumbering also changes the inspector setups
        // themselves.
        listOfActorsAvailable.Sort(ActorSetup.CompareByPosition);

        for (int i = 0, max = numberOfActorsRequiredForGame; i < max; i++)
        {
            listOfActorsAvailable[i].position = i;

            Actor actor = CreateActor(listOfActorsAvailable[i]);
            // The last flag is true when fewer than seven actors are used; seven is the number of
            // default slots.
            actor.SetPosition(i, GetInitialPosition(i), GetBehindCurtainsPosition(i), GetForwardPosition(i), GetOutOfTheatrePosition(),
                (numberOfActorsRequiredForGame < 7));
            _actors.Add(actor);
        }
    }

    #endregion

    #region Dynamic Setups

    /// <summary>
    /// Creates an actor from its setup, using the male or female prefab.
    /// </summary>
    public Actor CreateActor(ActorSetup actorSetup)
    {
        // Prefab will be male or female. Physical appareance is set in the inspector
        Actor actor = ((GameObject)Instantiate((actorSetup.gender == GENDER.Female) ? femaleActorPrefab : maleActorPrefab)).GetComponent<Actor>();

        List<RoleContainer> roles = new List<RoleContainer>();

        // Wraps each role type in its own RoleContainer, in the setup's order.
        foreach (ROLETYPETHEATRE actorRole in actorSetup.actorRoles)
        {
            roles.Add(new RoleContainer(actorRole));
        }

        actor.name = actorSetup.name;
        actor.transform.parent = _charactersParent.transform;

        actor.DynamicallySetupActor(actorSetup.name, actorSetup.maxConflictLevel, actorSetup.conflictLevel,
                actorSetup.actingSkill, actorSetup.shieldPoints, roles.ToArray(), actorSetup.personality, actorSetup.happyWithRole);

        // Uses the same gender-and-colour lookup as SetActorAppearance, but with colours from the
        // setup instead of from the actor.
        actor.SetAppearance(GetSkinContainer(actorSetup.gender, actorSetup.skin), GetClothesContainer(actorSetup.gender, actorSetup.clothes));

        return actor;
    }
    #endregion

    #region Actor Physical Appearance

    private void SetActorsAppearance()
    {
        for (int i = 0, max = _actors.Count; i < max; i++)
        {
            SetActorAppearance(_actors[i]);
        }
    }

    /// <summary>
    /// Reapplies appearance from the actor's own skin and clothes fields.
    /// </summary>
    private void SetActorAppearance(Actor actor)
    {
        List<SkinContainer> skinContainer = (actor.Gender == GENDER.Male) ? _maleActorSkins : _femaleActorSkins;
        List<ClothesContainer> clothesContainer = (actor.Gender == GENDER.Male) ? _maleActorClothes : _femaleActorClothes;

        SkinContainer skin = skinContainer.Find(obj => obj.skin == actor.skin);
        ClothesContainer clothes = clothesContainer.Find(obj => obj.clothes == actor.clothes);

        actor.SetAppearance(skin, clothes);
    }

    private SkinContainer GetSkinContainer(GENDER gender, SKINCOLORS color)
    {
        List<SkinContainer> skinContainer = gender == GENDER.Male ? _maleActorSkins : _femaleActorSkins;
        return skinContainer.Find(obj => obj.skin == color);
    }

    private ClothesContainer GetClothesContainer(GENDER gender, CLOTHESCOLORS color)
    {
        List<ClothesContainer> clothesContainer = gender == GENDER.Male ? _maleActorClothes : _femaleActorClothes;
        return clothesContainer.Find(obj => obj.clothes == color);
    }
    #endregion

    /// <summary>
    /// Sums experience only over actors that have not flipped out. Actors with 10, 20 and 5 points,
    /// where the 20 has flipped out, give 15.
    /// </summary>
    public int GetPlayerScore()
    {
        int score = 0;
        foreach (Actor actor in _actors)
        {
            if (!actor.FlippedOut)
            {
                score += actor.ExperiencePoints;
            }
        }

        return score;
    }

    public Actor CheckMouseOnActorGUI()
    {
        // Input.mousePosition counts y from the bottom and GUI counts it from the top. On a
        // 600-pixel screen, mouse y 100 becomes 500.
        Vector2 mousePosOnScreen = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        // The first actor in list order whose GUI area holds the point is returned; null means
        // none matched.
        foreach (Actor actor in _actors)
        {
            if (actor.CheckIfMouseOnActorGUI(mousePosOnScreen))
            {
                return actor;
            }
        }
        return null;
    }

    public void ResetActorsForNewRound()
    {
        foreach (Actor actor in _actors)
        {
            actor.ResetAssignedRole();
        }
    }

    public void ShowHideActorGUI()
    {
        foreach (Actor actor in _actors)
        {
            // Inverts each actor's flag on its own, so actors that started in different states
            // stay different.
            actor.showGui = !actor.showGui;
        }
    }

    public void SelectActors(Actor actor)
    {
        // Only marks the given actor; others keep their flag unless UnselectActors runs.
        actor.actorSelected = true;
    }

    public void UnselectActors()
    {
        foreach (Actor actor in _actors)
        {
            actor.actorSelected = false;
        }
    }

    public void SetActorsGameState(GAMELOOPTYPE state)
    {
        foreach (Actor actor in _actors)
        {
            actor.GameState = state;
        }
    }
}
