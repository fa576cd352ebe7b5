/*
 * A serializable item base that keeps a list of interactions, each keyed by another item's name.
 * UseWith finds the interaction for the other item and runs its effects in order. An effect sets a
 * variable through InfoController or sends a signal through GameController. Afterwards the
 * interaction can clear this item's variable, the other item's variable, or both. The same
 * variable, named by codeName, is what unlocked reads, so clearing it with DestroyItem makes the
 * item read as locked again.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class BaseItem : IItem {
	#region Private
    protected abstract string classifierID { get; }
	protected CursorInfo _cursorInfo = new CursorInfo();
	#endregion

	#region Public - serialized
	// Name of item
	public string _name = string.Empty;
	// The icon used to symbolize this item
	public Texture2D image;
	public Interaction[] interactions = new Interaction[0];
	#endregion

	#region IItem
	// The codename is the identifier for this item - eg used in scripting
	public virtual string codeName { get { return name != string.Empty ? classifierID + "_" + name : string.Empty; } }

	// Name of the item - SHOULD override codeName to get better looking signals and variables
	public string name {
		get { return _name; }
		set { _name = value; }
	}
	#endregion

	#region Properties
	public Interaction[] interactionsCopy {
		get {
			// Array.Clone is shallow, so the copy shares the same Interaction objects as the
			// original.
			return interactions.Clone() as Interaction[];
		}
	}
	#endregion

    #region IItem

    public bool unlocked { get { return InfoController.get.IsVariableSet(codeName); } }
	public CursorInfo cursorInfo {
		get {
			// Each call updates and returns the same shared CursorInfo instance.
			_cursorInfo.icon = image;
			// Offset is the middle of the image
			_cursorInfo.offset = new Vector2(image.width / 2, image.height / 2);
			return _cursorInfo;
		}
	}
	#endregion

	#region Methods
	public bool CanInteractWith(IItem item) {
		return GetInteraction(item.name) != null;
	}

	public void UseWith(IItem item) {
		Interaction interaction = GetInteraction(item.name);

		if(interaction != null) {
			for(int i = 0; i < interaction.effects.Length; i++) {
				string effect = interaction.effects[i];
				// effects and effectsType are parallel arrays, so the type at index i applies to
				// the effect at index i.
				switch (interaction.effectsType[i]) {
				case Interaction.EffectType.VARIABLE:
					// If the inventory holds an item named by the effect, the variable is prefixed
					// with classifierID. With "inv" and "key", the variable set is "inv_key".
					if(InventoryController.get.HasItem(effect)) {
						InfoController.get.SetVariable(classifierID + "_" + effect);
					} else {
						InfoController.get.SetVariable(effect);
					}
					break;
				case Interaction.EffectType.SIGNAL:
					GameController.get.SendSignal(effect);
					break;
				default:
					Debug.LogWarning(string.Format("EffectType {0} not implemented", interaction.effectsType[i]));
					// Any other type, ACTION included, logs a warning and is then handled as a
					// VARIABLE.
					goto case Interaction.EffectType.VARIABLE;
				}
			}
			if(interaction.destroyThis) {
				DestroyItem();
			}
			if(interaction.destroyOther) {
				item.DestroyItem();
			}
		}
	}

	public Interaction CreateNewInteraction() {
		Array.Resize(ref interactions, interactions.Length + 1);
		interactions[interactions.Length - 1] = new Interaction();
		// A new interaction starts with one blank VARIABLE effect.
		interactions[interactions.Length - 1].CreateNewEffect();
		return interactions[interactions.Length - 1];
	}

	public Interaction GetInteraction(string itemName) {
		// Returns the first interaction whose itemName matches, or null if there is none.
		// CanInteractWith relies on that null.
		return Array.Find(interactions, delegate(Interaction current) {
			return current.itemName == itemName;
		});
	}

	public void DeleteInteraction(Interaction interaction) {
		// Removes every array slot that refers to this exact instance.
		interactions = Array.FindAll(interactions, delegate(Interaction current) {
			return current != interaction;
		});
	}

	// Remove the item by clearing its variable
	public void DestroyItem() {
		InfoController.get.ClearVariable(codeName);
	}
	#endregion

	#region Classes
	[Serializable]
	public class Interaction {
		#region Enumerators
		public enum EffectType {
			VARIABLE,
			SIGNAL,
			ACTION
		}
		#endregion

		#region Properties
		public string itemName = string.Empty;
		public string[] effects = new string[0];
		public EffectType[] effectsType = new EffectType[0];
		public bool destroyThis = true;
		public bool destroyOther = true;
		#endregion

		#region Methods
		public void CreateNewEffect() {
			Array.Resize(ref effects, effects.Length + 1);
			Array.Resize(ref effectsType, effectsType.Length + 1);

			effects[effects.Length - 1] = string.Empty;
			effectsType[effectsType.Length - 1] = EffectType.VARIABLE;
		}

		public void DeleteEffect(string effect) {
			string[] newEffects = new string[effects.Length];
			EffectType[] newEffectsType = new EffectType[effectsType.Length];
			int j = 0;
			for(int i = 0; i < effects.Length; i++) {
				// Removes every entry equal to the given string and keeps the type array aligned
				// by copying the same indices.
				if(effects[i] != effect) {
					newEffects[j] = effects[i];
					newEffectsType[j] = effectsType[i];
					j++;
				}
			}
			Array.Resize(ref newEffects, j);
			Array.Resize(ref newEffectsType, j);
			effects = newEffects;
			effectsType = newEffectsType;
			// If nothing is left, one blank effect is added back, so the list is never empty.
			if(effects.Length == 0) {
				CreateNewEffect();
			}
		}

		public Interaction Clone() {
			return new Interaction() {
				itemName = itemName,
				effects = effects,
				effectsType = effectsType,
				destroyThis = destroyThis,
				destroyOther = destroyOther
			};
		}
		#endregion
	}
	#endregion
}
