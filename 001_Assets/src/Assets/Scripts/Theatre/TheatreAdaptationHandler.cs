/*
 * Runs the adaptive mode of a theatre game. It sets up the chosen micro-objectives with point
 * values, reports them as they are completed, preloads external events and roles from an
 * AdaptationHandler on background threads, and draws the objective icons and their tooltips.
 * SetupAdaptation must run first, because it creates the AdaptationHandler used by the actor,
 * event and role methods and turns on usingAdaptation, which gates Update and OnGUI. Each preload
 * coroutine starts a thread and checks once a second for the flag that thread clears, and the
 * matching Get method hands out the result once and then sets it back to null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

public class TheatreAdaptationHandler : MonoBehaviour, ExternalEventsGenerator, RoleGenerator {

  // Stars goals
  public List<int> _starsGoals;

  private TheatreGameManager _tgm;
  private AdaptationHandler _adaptationHandler;
  private bool _externalEventPreLoading;
  private bool _rolesPreLoading;
  private List<AdaptationActor> _externalEventFromAdaptation;
  private ExternalEvent _preLoadedExternalEvent;
  private List<ROLETYPETHEATRE> _preLoadedRoles;
	
  private bool usingAdaptation;
  /// <summary>
  /// Chosen objectives in role, mediation, final order; each index also picks the GUI slot used to
  /// draw that objective.
  /// </summary>
  private List<MicroObjective> _microObjectives;
  /// <summary>
  /// Points each objective is worth; the values add up to the gap between the last two star goals.
  /// </summary>
  private Dictionary<MicroObjective, int> _microObjectivesPoints;
  /// <summary>
  /// Objectives not yet reported as done; Update empties it.
  /// </summary>
  private List<MicroObjective> _microObjectivesPending;

  public int guiDepth;
  public Rect guiObjectivesRect;
  public Vector2 guiObjectiveSize;
  public Texture2D guiRoleObjectiveTexture;
  public Texture2D guiMediationObjectiveTexture;
  public Texture2D guiFinalObjectiveTexture;
  public Texture2D guiObjectiveDoneTextureSmall;
  public Texture2D guiObjectiveNotDoneTextureSmall;
  public Texture2D guiObjectiveDoneTextureBig;
  public Texture2D guiObjectiveNotDoneTextureBig;
  public float guiObjectiveTooltipWidth;
  public GUIStyle guiObjectiveCheckStyle;

  private List<Rect> guiObjectivesRects;
  private Rect guiCheckRect;
  private GUIContent guiObjectiveContent;
  private Rect guiObjectiveTooltipIntroRect;


  public bool IsUsingAdaptation {
    get { return usingAdaptation; }
  }

  private void Start() {
    _tgm = this.GetComponent<TheatreGameManager>();
    _adaptationHandler = null;
    _externalEventPreLoading = false;
    _rolesPreLoading = false;
    usingAdaptation = false;
    _microObjectives = new List<MicroObjective>();
    _microObjectivesPoints = new Dictionary<MicroObjective, int>();
    _preLoadedExternalEvent = null;
    _preLoadedRoles = null;
    _microObjectivesPending = new List<MicroObjective>();
  }



  /// <summary>
  /// Checks the pending objectives every frame and reports each one to the watcher once, when it
  /// reaches Done.
  /// </summary>
  private void Update() {
    if (usingAdaptation && _microObjectivesPending.Count > 0) {
      for (int i = 0; i < _microObjectivesPending.Count; ) {
        if (_microObjectivesPending[i].objectiveAchieved == MICROOBJECTIVESTATE.Done) {
          _tgm.Watcher.ObjectiveDone(_microObjectivesPending[i]);
          // After RemoveAt, the next item moves into index i, so i advances only when nothing was
          // removed.
          _microObjectivesPending.RemoveAt(i);
        } else {
          i++;
        }
      }
    }
  }



  public void SetupAdaptation(string roleObjective, string mediationObjective, string finalObjective) {
    // Needs at least two star goals; the points shared among the objectives are the gap between
    // the last two, so goals of 100, 200 and 300 give 100.
    int totalPoints = _starsGoals[_starsGoals.Count - 1] - _starsGoals[_starsGoals.Count - 2];
    _microObjectives.Clear();
    _microObjectivesPending.Clear();
    _microObjectivesPoints.Clear();

    _adaptationHandler = new AdaptationHandler(this.GetComponent<TheatreActorHandler>().numberOfActorsRequiredForGame,
                                               roleObjective, 
                                               mediationObjective, 
                                               finalObjective);
    if (MicroObjectiveHandler.instance.ChosenRoleObjective != null) {
      _microObjectives.Add(MicroObjectiveHandler.instance.ChosenRoleObjective);
    }
    if (MicroObjectiveHandler.instance.ChosenMediationObjective != null) {
      _microObjectives.Add(MicroObjectiveHandler.instance.ChosenMediationObjective);
    }
    if (MicroObjectiveHandler.instance.ChosenFinalObjective != null) {
      _microObjectives.Add(MicroObjectiveHandler.instance.ChosenFinalObjective);
    }
    _microObjectivesPending.AddRange(_microObjectives);
    
    int i = 0, c = _microObjectives.Count;
    // Ceiling division: 100 points over 3 objectives gives pointsPer 34, so the values are 34, 34
    // and the remainder 32, which add up to exactly 100.
    int pointsPer = c > 0 ? (totalPoints + c - 1) / c : 0;
    int total = totalPoints;
    for (; i < c; i++) {
      int val = (i < (c - 1)) ? pointsPer : total;
      _microObjectivesPoints.Add(_microObjectives[i], val);
      total -= val;
    }
    
    // The small not-done texture must be assigned, because its size sets the check icon rect.
    InitializeObjectivesGUI();
    
    // Set last so Update and OnGUI start only once the lists and GUI rects are ready.
    usingAdaptation = true;
  }



  public List<ActorSetup> GetActorsFromAdaptation(List<ActorSetup> actorPool,
                                                  MicroObjective roleObj, 
                                                  MicroObjective medObj,
                                                  MicroObjective finalObj) {
    return _adaptationHandler.GenerateActors(actorPool, roleObj, medObj, finalObj);
  }



  public void InitializeAdaptationActors(List<ActorSetup> allActors) {
    _adaptationHandler.InitializeActors(allActors.ToArray());
  }



  public int GetObjectivesAchievedPoints() {
    int points = 0;
    foreach (KeyValuePair<MicroObjective, int> p in _microObjectivesPoints) {
      if (p.Key.objectiveAchieved == MICROOBJECTIVESTATE.Done) {
        points += p.Value;
      }
    }
    return points;
  }



  public bool IsExternalEventPreloaded() {
      return (_preLoadedExternalEvent != null);
  }



  /// <summary>
  /// This coroutine works out the event's actors on a background thread. Back on the main thread,
  /// it matches them by name against the given actors and stores the sorted result as the preloaded
  /// event.
  /// </summary>
  public IEnumerator PreLoadExternalEvent(List<Actor> actors, int minAffectActors, int maxAffectedActors) {
      _externalEventPreLoading = true;
      Thread preloadThread = new Thread(new ParameterizedThreadStart(StartPreLoadExternalEvent));
      preloadThread.Start(new List<object>() { actors, minAffectActors, maxAffectedActors });


    int waitingSeconds = 0;
    // The worker clears this flag after storing its result in _externalEventFromAdaptation.
    while (_externalEventPreLoading) {
	      yield return new WaitForSeconds(1);
	      Debug.Log("waiting for adaptation event ..." + (waitingSeconds++));
	      yield return null;
	    }

      List<Actor> affectedActors = new List<Actor>();
      foreach (AdaptationActor sa in _externalEventFromAdaptation) {
          // Find returns null when no actor has the adaptation actor's name.
          affectedActors.Add(actors.Find(delegate(Actor obj)
                                         {
                                           return obj.ActorName == sa.name;
                                         }));
      }
      affectedActors.Sort(Actor.CompareActorsByPosition);
      _preLoadedExternalEvent = new ExternalEvent(affectedActors, GetExternalEventStory(affectedActors));
  }



  private int GetExternalEventStory(List<Actor> actors) {
      // Random.Range with ints leaves out the upper bound: several actors draw from 4 up to one
      // less than the localized amount, and a single actor draws from 1 to 4.
      return (actors.Count > 1 ? Random.Range(4, int.Parse(Local.STR[TheatreStrings.externalEventStoryAmount]))
              : Random.Range(1, 5));
  }



  /// <summary>
  /// Thread entry point; args is a list holding the actors, the minimum affected count and the
  /// maximum affected count, in that order.
  /// </summary>
  private void StartPreLoadExternalEvent(object args) {
	List<object> list = (List<object>) args;
	List<Actor> actors = (List<Actor>) list[0];
	int minAffectActors = (int) list[1];
	int maxAffectedActors = (int) list[2];
    _adaptationHandler.SetActorInitialState(actors);
    _externalEventFromAdaptation = _adaptationHandler.GetEvent(minAffectActors, maxAffectedActors);
    _externalEventPreLoading = false;
  }



  /// <summary>
  /// Hands out the preloaded event once; afterwards IsExternalEventPreloaded returns false until
  /// the next preload.
  /// </summary>
  public ExternalEvent GetExternalEvent() {
      ExternalEvent theEvent = _preLoadedExternalEvent;
      _preLoadedExternalEvent = null;
      return theEvent;
  }


		
  public IEnumerator PreLoadRoles(List<Actor> actorList) {
    _rolesPreLoading = true;
    Thread preloadThread = new Thread(new ParameterizedThreadStart(StartPreLoadRoles));
    preloadThread.Start(actorList);
    
    int waitingSeconds = 0;
    // Waits for the thread itself to end as well as for the flag to clear.
    while (_rolesPreLoading || preloadThread.IsAlive) {
      yield return new WaitForSeconds(1);
      Debug.Log("waiting for adaptation roles ..." + (waitingSeconds++));
      yield return null;
    }
    Debug.Log("adaptation roles loaded in " + waitingSeconds + "s!");
  }



  private void StartPreLoadRoles(object actorList) {
    _adaptationHandler.SetActorInitialState((List<Actor>)actorList);
    _preLoadedRoles = _adaptationHandler.GetRoles();
    _rolesPreLoading = false;
  }



  /// <summary>
  /// The same one-time handover as GetExternalEvent; afterwards AreRolesPreloaded returns false.
  /// </summary>
  public List<ROLETYPETHEATRE> GetGeneratedRoles() {
      List<ROLETYPETHEATRE> roles = _preLoadedRoles;
      _preLoadedRoles = null;
      return roles;
  }



  public bool AreRolesPreloaded() {
      return (_preLoadedRoles != null);
  }


  /// <summary>
  /// Builds one line per objective: the localized description filled with the achieved and goal
  /// counts, followed by the worth text with its points.
  /// </summary>
  public List<string> GetObjectivesDescription() {
    List<string> descList = new List<string>();

    for (int i = 0, c = _microObjectives.Count; i < c; i++) {
      descList.Add(string.Format(Local.STR[TheatreStrings.GetObjectiveDescription(_microObjectives[i])],
                                 _microObjectives[i].timesAchieved.ToString(),
                                 _microObjectives[i].timesGoal.ToString()) + " " +
                   string.Format(Local.STR[TheatreStrings.objectiveWorth], _microObjectivesPoints[_microObjectives[i]].ToString()));
    }

    return descList;
  }


  private void OnGUI() {
    if (usingAdaptation) {
      DrawObjectivesGUI();
    }
  }



  private void InitializeObjectivesGUI() {
    guiObjectivesRects = new List<Rect>();
    // Slots run right to left: objective 0 is drawn at x = 2 × width and a third objective at x =
    // 0. There are only three slots, matching the at most three objectives that SetupAdaptation
    // adds.
    guiObjectivesRects.Add(new Rect(guiObjectiveSize.x * 2, 0, guiObjectiveSize.x, guiObjectiveSize.y));
    guiObjectivesRects.Add(new Rect(guiObjectiveSize.x * 1, 0, guiObjectiveSize.x, guiObjectiveSize.y));
    guiObjectivesRects.Add(new Rect(guiObjectiveSize.x * 0, 0, guiObjectiveSize.x, guiObjectiveSize.y));
    // Centres the check icon inside a slot; a slot 64 wide with an icon 32 wide puts the icon at x
    // = 16.
    guiCheckRect = new Rect((guiObjectiveSize.x - guiObjectiveNotDoneTextureSmall.width)/2,
                            (guiObjectiveSize.y - guiObjectiveNotDoneTextureSmall.height)/2,
                            guiObjectiveNotDoneTextureSmall.width,
                            guiObjectiveNotDoneTextureSmall.height);
    guiObjectiveContent = new GUIContent(string.Empty, guiObjectiveNotDoneTextureSmall);
  }



  private void DrawObjectivesGUI() {
    Vector2 mousePos = Event.current.mousePosition;
    MicroObjective tooltipObjective = null;

    GUI.depth = guiDepth;
    GUI.BeginGroup(guiObjectivesRect);
    
    for (int i = 0, c = _microObjectives.Count; i < c; i++) {
      // The slot rects are relative to guiObjectivesRect, so the mouse position is moved into that
      // group's coordinates before the hit test.
      Vector2 mpos = new Vector2(mousePos.x - guiObjectivesRect.x, mousePos.y - guiObjectivesRect.y);
      GUI.BeginGroup(guiObjectivesRects[i], _microObjectives[i].objectiveType == MICROOBJECTIVETYPE.Role ? guiRoleObjectiveTexture :
                     _microObjectives[i].objectiveType == MICROOBJECTIVETYPE.Mediation ? guiMediationObjectiveTexture : guiFinalObjectiveTexture);
      GUI.DrawTexture(guiCheckRect, _microObjectives[i].objectiveAchieved == MICROOBJECTIVESTATE.Done ?
                                                                                guiObjectiveDoneTextureSmall : guiObjectiveNotDoneTextureSmall);
      GUI.EndGroup();
      if (guiObjectivesRects[i].Contains(mpos)) {
        tooltipObjective = _microObjectives[i];
      }
    }
    
    GUI.EndGroup();
    
    // The tooltip is drawn after the outer group ends, so it uses screen coordinates and isn't
    // clipped to the objectives area.
    if (tooltipObjective != null) {
      DrawObjectiveTooltipGUI(mousePos, tooltipObjective);
    }
  }



  private void DrawObjectiveTooltipGUI(Vector2 pos, MicroObjective objective) {
    guiObjectiveContent.image = objective.objectiveAchieved == MICROOBJECTIVESTATE.Done ?
                                                      guiObjectiveDoneTextureBig : guiObjectiveNotDoneTextureBig;
    // The inner Format fills in the worth text first; the outer one then fills indices 0, 1 and 2
    // of the description with the achieved count, the goal count and the points.
    guiObjectiveContent.text = string.Format(Local.STR[TheatreStrings.GetObjectiveDescription(objective)] + " " +
                                             string.Format(Local.STR[TheatreStrings.objectiveWorth], _microObjectivesPoints[objective]),
                                             objective.timesAchieved,
                                             objective.timesGoal,
                                             _microObjectivesPoints[objective]);
    
    float tooltipHeight = _tgm.guiTooltipStyle.CalcHeight(guiObjectiveContent, guiObjectiveTooltipWidth);
    Rect tooltipRect = _tgm.CreateTooltipRect(pos.x, pos.y, guiObjectiveTooltipWidth, tooltipHeight);
    
    
    
    GUI.BeginGroup(tooltipRect, _tgm.guiTooltipStyle);
    GUI.Label(new Rect(_tgm.guiTooltipStyle.padding.left, 0, guiObjectiveTooltipWidth - _tgm.guiTooltipStyle.padding.left - _tgm.guiTooltipStyle.padding.right, tooltipHeight),
              guiObjectiveContent, guiObjectiveCheckStyle);
    GUI.EndGroup();
  }
}
