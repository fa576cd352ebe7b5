/*
 * Runs the end-of-performance stage show and its score screens. StartPerformanceBow records a
 * score, then runs the bows, the random lights and the animated score panel until the player
 * presses next. ShowFavourite sweeps a spotlight along the stage-ordered actors until it stops on
 * the favourite. The nested effects handler is driven each frame from Update while showBows or
 * showFavourite is set. ShowGameDone lays out and shows the final star screen, which is based on
 * the best recorded score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TheatrePerformanceHandler : MonoBehaviour {
	private enum EFFECTS_TYPE {PerformingBows, ChoosingFavourite};
	
	[System.Serializable]
	public class TheatreSpecialEffectsHandler {
		/// <summary>
		/// Instantiated once in Initialize to make the spotlight that all effects aim and recolour.
		/// </summary>
		public GameObject _spotLightPrefab;
		public Light _directionalLight;
		public ParticleSystem _particlesSystem;
		public List<Color> _colors = new List<Color>{ Color.green, Color.blue, Color.white, Color.yellow, Color.cyan, Color.magenta };
		/// <summary>
		/// _dirLightMin is the floor that the directional light dims to, and
		/// _dirLightIntensitySpeed is its change in intensity per second. _spotLightPointMaxTime is
		/// the number of seconds between random spotlight jumps during bows.
		/// </summary>
		public float _dirLightMin = 0.1f, _dirLightIntensitySpeed = 1.2f, _spotLightPointMaxTime = 1.0f, _spotLightIntensityPlus = 2.0f, _particlesColorMaxtime = 1.0f;
		/// <summary>
		/// Element 0 is the spotlight dwell time at the end of the favourite sweep and element 1 is
		/// the dwell time at its start; SequencialLightEffectsUpdate reads both.
		/// </summary>
		public float[] _spotLightPointSequentialTime = new float[]{1.0f, 2.0f};
		
		private bool _activated = false;
		private Light _spotLight;
		private EFFECTS_TYPE _type = EFFECTS_TYPE.ChoosingFavourite;
		private LightProperties _spotLightInitProps;
		private LightProperties _directionalLightInitProps;
		/// <summary>
		/// Queue of indices into Characters that the favourite sweep visits; index 0 is removed as
		/// each target is spotted.
		/// </summary>
		private List<int> _sequentialLightSequence = new List<int>();
		
		public Vector3 _spotLightOffset;
		
		public float _particlesColorTime;
		private float _dirLightFade;
		private float _spotLightPointTime;
		private int _nSequentialLightTargets;
		
		/// <summary>
		/// Snapshot of a light's settings, taken in Initialize, so that TurnOffEffects can restore
		/// the light after the effects changed it.
		/// </summary>
		private class LightProperties {
			public LightProperties(Light light) {
				Enabled = light.enabled;
				Range = light.range;
				SpotAngle = light.spotAngle;
				LightColor = light.color;
				Intensity = light.intensity;
			}
			public bool Enabled {get; private set;}
			public float Range {get; private set;}
			public float SpotAngle {get; private set;}
			public Color LightColor{get; private set;}
			public float Intensity {get; private set;}
			public void SetPropertiesOnLight(Light light) {
				light.enabled = Enabled;
				light.range = Range;
				light.spotAngle = SpotAngle;
				light.color = LightColor;
				light.intensity = Intensity;
			}
		}
		
		public List<Actor> Characters { get; set;}
		public bool SequentialLightEffectRunning{ get; private set; }
		
		/// <summary>
		/// Must run before any effect starts: it creates the Characters list and takes the light
		/// snapshots that the update and turn-off code read. The spotlight is only instantiated if
		/// none exists yet.
		/// </summary>
		public void Initialize() {
			Characters = new List<Actor>();
			if(_spotLight == null) {
				_spotLight = (Instantiate(_spotLightPrefab) as GameObject).GetComponent<Light>();
				_spotLight.name = "EffectsSpotLight0";
				_spotLight.enabled = false;
			}
			_spotLightInitProps = new LightProperties(_spotLight);
			
			if(_directionalLight != null) {
				_directionalLightInitProps = new LightProperties(_directionalLight);
			}
		}
		
		public void TurnOnRandomLightsEffects() {
			if(_particlesSystem != null) {
				_particlesSystem.gameObject.SetActiveRecursively(true);
			}
			TurnOnEffects(EFFECTS_TYPE.PerformingBows);
		}
		
		/// <summary>
		/// Builds the visit order as two full passes over Characters, then a third pass that stops
		/// at the target. For example, with three actors and the target at index 1 the order is
		/// 0,1,2,0,1,2,0,1, so there are eight targets. The spot is aimed at the first entry at
		/// once. That entry is still in the queue, so the first timed step aims at it again.
		/// </summary>
		public void TurnOnSequentialLightsEffect(Actor target) {
			_sequentialLightSequence.Clear();
			int size = Characters.Count;
			//two full rounds first
			for(int j=0; j<2; j++) {
				for(int i=0; i<size; i++) {
					_sequentialLightSequence.Add(i);
				}
			}
			//go to target
			int i2=0;
			while(i2<size && Characters[i2] != target) {
				_sequentialLightSequence.Add(i2);
				i2++;
			}
			_sequentialLightSequence.Add(i2);
			//total number of targets
			_nSequentialLightTargets = _sequentialLightSequence.Count;
			SequentialLightEffectRunning = true;
			SpotAt(Characters[_sequentialLightSequence[0]], _spotLightInitProps.LightColor, _spotLightInitProps.Intensity);
			TurnOnEffects(EFFECTS_TYPE.ChoosingFavourite);
		}
		
		/// <summary>
		/// Only switches mode; the actual changes happen over time in EffectsUpdate.
		/// </summary>
		private void TurnOnEffects(EFFECTS_TYPE type) {
			_activated = true;
			_spotLight.enabled = true;
			_type = type;
		}
		
		/// <summary>
		/// Restores both lights to their snapshots, and resets the point timer so the next bow
		/// waits a full interval before its first jump. _dirLightFade is also set to the stored
		/// intensity. On the next bows update the light starts at or above that intensity, so the
		/// fade is recomputed as negative.
		/// </summary>
		public void TurnOffEffects() {
			_activated = false;
			_spotLight.enabled = false;
			_spotLightPointTime = _spotLightPointMaxTime;
			if(_spotLightInitProps != null) {
				_spotLightInitProps.SetPropertiesOnLight(_spotLight.GetComponent<Light>());
			}
			if(_directionalLightInitProps != null) {
				_dirLightFade = _directionalLightInitProps.Intensity;
				_directionalLightInitProps.SetPropertiesOnLight(_directionalLight.GetComponent<Light>());
			}
			if(_particlesSystem != null) {
				_particlesSystem.gameObject.SetActiveRecursively(false);
			}
		}
		
		public void EffectsUpdate(float deltaTime) {
			if(_activated) {
				if(_type == EFFECTS_TYPE.PerformingBows) {
					RandomLightsAndParticlesEffectsUpdate(deltaTime);
				} else if(_type == EFFECTS_TYPE.ChoosingFavourite && SequentialLightEffectRunning) {
					SequencialLightEffectsUpdate(deltaTime);
				}
			}
		}
		
		/// <summary>
		/// Makes the directional light bounce between its initial intensity and _dirLightMin,
		/// reversing the fade at each bound. On each interval the spotlight jumps to a random actor
		/// with a random colour and intensity, and the particles take a new random colour.
		/// </summary>
		private void RandomLightsAndParticlesEffectsUpdate(float deltaTime) {
			if(_directionalLight != null) {
				if(_directionalLight.intensity >= _directionalLightInitProps.Intensity) {
					_dirLightFade = -_dirLightIntensitySpeed;
				} else if(_directionalLight.intensity <= _dirLightMin) {
					_dirLightFade = _dirLightIntensitySpeed;
				}
				_directionalLight.intensity += _dirLightFade * deltaTime;
			}
			if(_spotLight != null) {
				if(_spotLightPointTime <= 0) {
					_spotLightPointTime = _spotLightPointMaxTime;
					// Needs a non-empty Characters list; StartPerformanceBow only starts bows when
					// there are actors.
					SpotAtRandom(Characters, _colors);
				}
				_spotLightPointTime -= deltaTime;
			}
			if(_particlesSystem != null) {
				if(_particlesColorTime <= 0) {
					ChangeParticlesColor(_colors);
					_particlesColorTime = _particlesColorMaxtime;
				}
				_particlesColorTime -= deltaTime;
			}
		}
		
		/// <summary>
		/// Three phases run in order. First, while targets remain, the directional light dims and
		/// the spot steps through the queue. Next, once the queue is empty and the last dwell has
		/// run out, the light brightens back to its initial intensity. Last,
		/// SequentialLightEffectRunning is cleared, which ends the wait in ShowFavourite.
		/// </summary>
		private void SequencialLightEffectsUpdate(float deltaTime) {
			if(_sequentialLightSequence.Count > 0 && _directionalLight != null && _directionalLight.intensity >= _dirLightMin) {
				_dirLightFade = _dirLightIntensitySpeed;
				_directionalLight.intensity -= _dirLightFade * deltaTime;
			}
			if(_spotLightPointTime > 0) {
				_spotLightPointTime -= deltaTime;
			} else if(_sequentialLightSequence.Count > 0) {
				//spotLightPointTime reaches 0, get next target
				_spotLightPointTime = Mathf.Lerp(_spotLightPointSequentialTime[0], _spotLightPointSequentialTime[1], (float)_sequentialLightSequence.Count/(float)_nSequentialLightTargets);
				Actor next = Characters[_sequentialLightSequence[0]];
				_sequentialLightSequence.RemoveAt(0);
				// When the queue empties, the final target (the favourite) is lit with _colors[0],
				// which is green by default; earlier targets keep the initial spotlight colour.
				SpotAt(next, _sequentialLightSequence.Count == 0 ? _colors[0] : _spotLightInitProps.LightColor, _spotLightInitProps.Intensity);
			} else if(_directionalLight != null && _directionalLight.intensity < _directionalLightInitProps.Intensity) {
				_dirLightFade = _dirLightIntensitySpeed;
				_directionalLight.intensity += _dirLightFade * deltaTime;
			} else if(_directionalLight == null || _directionalLight.intensity >= _directionalLightInitProps.Intensity) {
				SequentialLightEffectRunning = false;
			}
		}
		
		private void SpotAtRandom(List<Actor> characters, List<Color> colors) {
			Actor a = characters[Random.Range(0, characters.Count)];
			Color color = colors[Random.Range(0, colors.Count)];
			// The intensity is between the initial intensity and that value plus
			// _spotLightIntensityPlus. With the default of 2, an initial intensity of 1 gives a
			// value from 1 to 3.
			float intensity = Random.Range(_spotLightInitProps.Intensity, _spotLightInitProps.Intensity + _spotLightIntensityPlus);
			SpotAt(a, color, intensity);
		}
		
		private void SpotAt(Actor actor, Color color, float intensity) {
			if(_spotLight != null) {
				_spotLight.color = color;
				_spotLight.intensity = intensity;
				// LookAt points the spot at the actor, then Rotate applies _spotLightOffset as an
				// extra Euler rotation in the light's local space.
				_spotLight.transform.LookAt(actor.gameObject.transform.position);
				_spotLight.transform.Rotate(_spotLightOffset);
				_spotLight.enabled = true;
			}
		}
		
		private void ChangeParticlesColor(List<Color> colors) {
			Color randomColor = colors[Random.Range(0, _colors.Count)];
			_particlesSystem.startColor = randomColor;
		}
	}
	
	//References
	private TheatreGameManager TGM;
	
	//Flags
	private bool showBows, showFavourite;
	
	//Performance scores
	private List<int> performanceScores{ get; set; }
	/// <summary>
	/// Index into performanceScores of the highest score so far; it is -1 until a score is
	/// recorded.
	/// </summary>
	public int bestScoreIndex { get; private set; }
	
	//Gui Styles
	private GUIStyle mainBoxStyle;
	private GUIStyle buttonStyle;
	
	//Effects Handler (public so it can easily be changed in editor)
	public TheatreSpecialEffectsHandler effectsHandler = new TheatreSpecialEffectsHandler();
	
	//GUI Properties
	public int guiDepth = 3;
	public GUIStyle guiScoreTitleStyle;
	public GUIStyle guiScoreValueStyle;
	public float guiScoreWindowsY;
	public Vector2 guiBigStarsSize;
	public Vector2 guiSmallStarSize;
	public float scoreFillSpeed; //speed at which score fills status bar
	public float guiStarRotationSpeed;	//speed at which stars rotate
	
	//Score GUI
	private bool canSave = true;
	private Rect guiScoreWindowRect;
	private Rect guiScoreStarsGroupRect;
	private Rect guiScorePercentRect;
	private Rect guiScoreTitleRect;
	private List<Rect> guiScoreStarsRects;
	private bool showScore = false;
	private int guiScore;
	
	
	//End Score GUI
	private bool showGameDone = false;
	private int starsAchieved = 0;
	private bool showSaveGame = false;
	public Rect guiGameDoneRectOffset;	//only x, y & height
	private Rect guiGameDoneRect;
	private Rect guiGameDoneTitleRect;
	private Rect guiGameDoneOkRect;
	private Rect guiGameDoneSaveRect;
	private List<Rect> guiGameDoneScoreGroupsRects;
	
	//reused vars (x and y always 0)
	private Rect guiBigStarRect;
	private Rect guiSmallStarRect;
	
	// Use this for initialization
	void Start () {
		performanceScores = new List<int>();
		// TGM must be fetched before SetupGUI, which reads its scoreGoals.
		bestScoreIndex = -1;
		showBows = false;
		TGM = GetComponent<TheatreGameManager>();
		effectsHandler.Initialize();
		SetupGUI();
	}
	
	// Update is called once per frame
	void Update () {
		// Effects only advance while bows or the favourite sweep are showing.
		if(showBows || showFavourite) {
			effectsHandler.EffectsUpdate(Time.deltaTime);
		}
	}
	
	public void SetupGuiStyle(GUIStyle bgStyle, GUIStyle ss, GUIStyle buttonstyle) {
		buttonStyle = buttonstyle;
		mainBoxStyle = bgStyle;
	}
	
	/// <summary>
	/// Picks at random from the actors with the most ExperiencePoints, counting only actors whose
	/// DesiredRoles.Count is below _maxRolesPerActor. If no actor qualifies it picks any actor at
	/// random, and it returns null for an empty list.
	/// </summary>
	public Actor GetMostValuableActor(List<Actor> actors) {
		List<Actor> mostValuable = new List<Actor>();
		foreach(Actor a in actors) {
			if(a.DesiredRoles.Count < a._maxRolesPerActor) {
				if(mostValuable.Count == 0) {
					mostValuable.Add(a);
				} else {
					//same value? add
					if(mostValuable[0].ExperiencePoints <= a.ExperiencePoints) {
						//new bigger value? clear and add
						if(mostValuable[0].ExperiencePoints < a.ExperiencePoints) {
							mostValuable.Clear();
						}
						mostValuable.Add(a);
					}
				}
			}
		}
		if(mostValuable.Count > 0) {
			return mostValuable[Random.Range(0, mostValuable.Count)];
		} else if(actors.Count > 0) {
			return actors[Random.Range(0,actors.Count)];
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// The actors are sorted by position, so the sweep crosses the stage in order. The coroutine
	/// yields each frame until the handler reports the sweep done, then restores the lights and
	/// hands the favourite to TGM.
	/// </summary>
	public IEnumerator ShowFavourite(List<Actor> actors, Actor favourite) {
		
		effectsHandler.Characters.Clear();
		effectsHandler.Characters.AddRange(actors);
		//order by position
		effectsHandler.Characters.Sort(delegate(Actor a, Actor b) {
			return Actor.CompareActorsByPosition(a,b);
		});
		effectsHandler.TurnOnSequentialLightsEffect(favourite);
		showFavourite = true;
		while(effectsHandler.SequentialLightEffectRunning){
			yield return null;
		}
		showFavourite =false;
		effectsHandler.TurnOffEffects();
		TGM.ChangeSpotLightLookAt(favourite);
	}
	
	
	public IEnumerator StartPerformanceBow(List<Actor> actors, int score) {
		
		performanceScores.Add(score);
		// Keeps the first index that holds the maximum, because a tie does not move it. Scores 40,
		// 70, 70 give indices 0, 1, 1.
		bestScoreIndex = bestScoreIndex == -1 ? 0 : performanceScores[bestScoreIndex] < score ? performanceScores.Count-1 : bestScoreIndex;
		
		if(actors.Count > 0) {
			//prepare Effects
			effectsHandler.Characters.Clear();
			effectsHandler.Characters.AddRange(actors);
			//order by position
			effectsHandler.Characters.Sort(delegate(Actor a, Actor b) {
				return Actor.CompareActorsByPosition(a,b);
			});
			effectsHandler.TurnOnRandomLightsEffects();
			showBows = true;
			// DoBows is not awaited; it ends by itself once showBows turns false and its current
			// wait is over.
			StartCoroutine(DoBows(effectsHandler.Characters));
			yield return StartCoroutine(ShowScore(actors, score));
			showBows = false;
			effectsHandler.TurnOffEffects();
		} else {
			// With no actors, the score is still recorded and a zero-score panel is shown instead
			// of bows.
			yield return StartCoroutine(ShowCancelled());
		}
	}
	
	/// <summary>
	/// Each pass bows every actor, one frame apart, and then pauses for 3 s. Every other pass also
	/// adds 0.5 s between actors, which varies the rhythm.
	/// </summary>
	private IEnumerator DoBows(List<Actor> actors) {
		bool randomBow = false;
		while(showBows) {
			for(int i=0, size=actors.Count; i<size; i++) {
				actors[i].Bow();
				if(randomBow) {
					yield return new WaitForSeconds(0.5f);
				}
				yield return null;
			}
			yield return new WaitForSeconds(3.0f);
			randomBow = !randomBow;
			yield return null;
		}
	}
	
	public int GetBestScore() {
		return bestScoreIndex == -1 ? 0 : performanceScores[bestScoreIndex];
	}
	
	/// <summary>
	/// Needs at least one score goal, because guiScoreStarsRects[0] sizes the small star rect.
	/// </summary>
	private void SetupGUI() {
		showGameDone = false;
		showFavourite = false;
		showSaveGame = false;
		showScore = false;
		canSave = true;
		//title
		guiScoreTitleRect = new Rect(60,60, Local.STR[TheatreStrings.score].Length * 15, guiBigStarsSize.y);
		//stars
		float starsGroupWidth = TGM.scoreGoals.Count * guiBigStarsSize.x;
		guiScoreStarsGroupRect = new Rect(guiScoreTitleRect.x + guiScoreTitleRect.width, 60, starsGroupWidth, guiBigStarsSize.y);
		guiScoreStarsRects = new List<Rect>();
		for(int i=0; i<TGM.scoreGoals.Count; i++) {
			guiScoreStarsRects.Add(new Rect(guiBigStarsSize.x*i, 0, guiBigStarsSize.x, guiBigStarsSize.y));
		}
		guiBigStarRect = new Rect(0,0,guiBigStarsSize.x, guiBigStarsSize.y);
		// The small star is centred inside a big star cell.
		guiSmallStarRect = new Rect((guiScoreStarsRects[0].width - guiSmallStarSize.x)/2, (guiScoreStarsRects[0].height - guiSmallStarSize.y)/2, guiSmallStarSize.x, guiSmallStarSize.y);
		
		
		//window
		float windowWidth = guiScoreStarsGroupRect.x + guiScoreStarsGroupRect.width + guiScoreTitleRect.x;	//left + right padding are the same
		float windowHeight = 110 + guiBigStarsSize.y;
		guiScoreWindowRect = new Rect((Screen.width - windowWidth)/2, guiScoreWindowsY, windowWidth, windowHeight);
	}
	
	void OnGUI() {
		GUI.depth = guiDepth;
		if(showScore) {
			DrawScoreGUI();
		}
		if(showGameDone) {
			DrawEndScoreGUI();
		}
	}
	
	private void DrawScoreGUI() {
		
		// All achieved stars share this angle, so they spin together.
		float globalRotation = (guiStarRotationSpeed * Time.time) % 360f;
		
		//window
		GUI.BeginGroup(guiScoreWindowRect, TGM.mainBoxStyle);
		
		//title
		GUI.Label(guiScoreTitleRect, Local.STR[TheatreStrings.score], guiScoreTitleStyle);
		
		
		//Stars
		GUI.BeginGroup(guiScoreStarsGroupRect);
		
		//draw hints first
		for(int i=starsAchieved; i<TGM.scoreGoals.Count; i++) {
			GUI.enabled = false;
			GUI.BeginGroup(guiScoreStarsRects[i]);
			GUI.Label(guiSmallStarRect, TGM.scoreGoals[i].ToString(), TGM.scoreGoalAchievedStyle);
			GUI.EndGroup();
			GUI.enabled = true;
		}
		
		for(int i=0; i<starsAchieved; i++) {
			GUI.BeginGroup(guiScoreStarsRects[i]);
			// GUI.matrix is reset right after the star label, so only the star image rotates and
			// its value text stays upright.
			GUIUtility.RotateAroundPivot(globalRotation, new Vector2(guiScoreStarsRects[i].width/2, guiScoreStarsRects[i].height/2));
			GUI.Label(guiBigStarRect, string.Empty, TGM.scoreGoalAchievedStyle);
			GUI.matrix = Matrix4x4.identity;
			GUI.Label(guiBigStarRect, TGM.scoreGoals[i].ToString(), guiScoreValueStyle);
			GUI.EndGroup();
		}
		
		//current animating star
		if(guiScorePercentRect.width > 0) {
			GUI.BeginGroup(guiScoreStarsRects[starsAchieved]);
			GUI.BeginGroup(guiScorePercentRect);
			GUI.Label(new Rect(0,0,guiSmallStarSize.x,guiSmallStarSize.y), TGM.scoreGoals[starsAchieved].ToString(), TGM.scoreGoalAchievedStyle);
			GUI.EndGroup();
			GUI.EndGroup();
		}
		GUI.EndGroup();
		
		GUI.EndGroup();
	}
	
	private void DrawEndScoreGUI() {
		
		float globalRotation = (guiStarRotationSpeed * Time.time) % 360f;
		int bestScore = GetBestScore();
		
		// GUI is disabled while the save dialog is open, so the end screen takes no input.
		GUI.enabled = !showSaveGame;
		
		GUI.BeginGroup(guiGameDoneRect, mainBoxStyle);
		
		GUI.Label(guiGameDoneTitleRect, Local.STR[TheatreStrings.gameDoneString], guiScoreTitleStyle);
		
		GUI.enabled = !showSaveGame;
		
		if(GUI.Button(guiGameDoneOkRect, Local.STR[TheatreStrings.ok], buttonStyle)) {
			showGameDone = !showGameDone;
		}
		
		GUI.BeginGroup(guiGameDoneScoreGroupsRects[0]);
		for(int i=0, no=TGM.scoreGoals.Count; i<no; i++) {
			
			GUI.BeginGroup(guiScoreStarsRects[i]);
			
			// A star is lit for each goal the best score across all performances reaches.
			if(TGM.scoreGoals[i] <= bestScore) {
				GUIUtility.RotateAroundPivot(globalRotation, new Vector2(guiScoreStarsRects[i].width/2, guiScoreStarsRects[i].height/2));
				GUI.Label(guiBigStarRect, string.Empty, TGM.scoreGoalAchievedStyle);
				GUI.matrix = Matrix4x4.identity;
				GUI.Label(guiBigStarRect, TGM.scoreGoals[i].ToString(), guiScoreValueStyle);
			} else {
				GUI.enabled = false;
				GUI.Label(guiSmallStarRect, TGM.scoreGoals[i].ToString(), TGM.scoreGoalAchievedStyle);
				GUI.enabled = true;
			}
			
			GUI.EndGroup();
		}
		
		GUI.EndGroup();
		
		GUI.EndGroup();
		
		GUI.enabled = true;
	}
	
	/**** SHOW SCORE ***/
	
	private IEnumerator ShowCancelled() {
		guiScorePercentRect = new Rect(0,0,0,0);
		starsAchieved = 0;
		guiScore = 0;
		showScore = true;
		
		yield return StartCoroutine(TGM.WaitForNextPressed(Local.STR[TheatreStrings.endPerformanceGuide]));
		
		showScore = false;
	}
	
	private IEnumerator ShowScore(List<Actor> actors, float score) {
		
		guiScorePercentRect = new Rect(0,0,0,0);
		
		starsAchieved = 0;
		guiScore = 0;
		showScore = true;
		
		yield return StartCoroutine(AnimateScore(score));
		
		yield return StartCoroutine(TGM.WaitForNextPressed(Local.STR[TheatreStrings.endPerformanceGuide]));
		
		showScore = false;
	}
	
	/// <summary>
	/// Counts guiScore up one point per step, waiting 1/scoreFillSpeed seconds per step, or zero
	/// seconds if that speed is not positive. The goals are read in list order. With goals 10,20,30
	/// and a score of 25, the first star locks at 10, and at 25 the fill is (25-10)/(20-10) = 0.5
	/// of the next star. Once the last goal is reached the fill rect is cleared and the loop ends.
	/// </summary>
	private IEnumerator AnimateScore(float score) {
		while(showScore && guiScore < score && starsAchieved < TGM.scoreGoals.Count) {
			//This allows animation
            guiScore++;
			
			if(guiScore >= TGM.scoreGoals[starsAchieved]) {
				starsAchieved++;
			}
			
			if(starsAchieved < TGM.scoreGoals.Count) {
				float previousGoal = starsAchieved == 0 ? 0 : TGM.scoreGoals[starsAchieved-1];
				float pointsToNext = TGM.scoreGoals[starsAchieved] - previousGoal;
				float percentToNext = (guiScore - previousGoal) / pointsToNext;
				
				guiScorePercentRect = CreateScorePercentRect(guiSmallStarRect, percentToNext);
				
				yield return new WaitForSeconds(scoreFillSpeed > 0 ? 1.0f/scoreFillSpeed : 0);
			} else {
				guiScorePercentRect = new Rect(0,0,0,0);
			}
        }
		
		yield return null;
	}
	
	private void AddGUIScore(int score) {
		
		//determine how many stars have been achieved
		int lockedStar = 0;
		for(int i=0; i<TGM.scoreGoals.Count; i++) {
			if(guiScore >= TGM.scoreGoals[i]) {
				lockedStar++;
			} else {
				break;
			}
		}
		
		if(lockedStar >= TGM.scoreGoals.Count) {
			guiScorePercentRect = new Rect(0,0,0,0);
		}
	}
	
	private Rect CreateScorePercentRect(Rect starRect, float percent) {
		
		// The fill keeps the star's position and height and scales only its width by percent.
		return new Rect(starRect.x, starRect.y, starRect.width * percent, starRect.height);
	}
	
	/**** END GAME SCORE ***/
	
	public IEnumerator ShowGameDone(bool saveAvailable) {
		
		canSave = saveAvailable;
		
		//title
		guiGameDoneScoreGroupsRects = new List<Rect>();
		guiGameDoneTitleRect = new Rect(0, 60, guiGameDoneRectOffset.width, 90);
		//scores
		float starsGroupWidth = TGM.scoreGoals.Count * guiBigStarsSize.x;
		float titleHeight = 20;
		float starsGroupsTotalHeight = guiBigStarsSize.y + titleHeight;
		
		//hardcode to allow for one group - if adding more make unique.
		for(int i=0, no=1; i<no; i++) {
			
			Rect starGroup = new Rect((guiGameDoneRectOffset.width - starsGroupWidth)/2, guiGameDoneTitleRect.height + guiGameDoneTitleRect.y, starsGroupWidth, guiBigStarsSize.y+titleHeight);
			guiGameDoneScoreGroupsRects.Add(starGroup);
		}
		
		//save button
		guiGameDoneSaveRect = new Rect((guiGameDoneRectOffset.width - 190)/2, guiGameDoneScoreGroupsRects[0].y + starsGroupsTotalHeight, 190, 40);
		
		//button
		guiGameDoneOkRect = new Rect((guiGameDoneRectOffset.width - 120)/2, (guiGameDoneSaveRect.y + guiGameDoneSaveRect.height + 5), 120, 40);
		
		//window
		guiGameDoneRect = new Rect((Screen.width-guiGameDoneRectOffset.width)/2, guiGameDoneRectOffset.y, guiGameDoneRectOffset.width,
		                                             guiGameDoneOkRect.y + guiGameDoneOkRect.height + 100);
		
		showGameDone = true;
		
		while(showGameDone) { yield return null; }
	}
	
	/// <summary>
	/// Disables the end screen while TGM's save flow runs, then enables it again.
	/// </summary>
	private IEnumerator ShowSaveGame() {
		showSaveGame = true;
		yield return StartCoroutine(TGM.ShowSaveGame());
		showSaveGame = false;
		yield return null;
	}
}
