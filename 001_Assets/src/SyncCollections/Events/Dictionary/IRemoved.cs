/*
 * Removal event exposing the removed key and value as object; the generic variant hides both with
 * typed members.
 */
using System.Collections.Generic;
using ION.Meta;

namespace ION.SyncCollections.Events.Dictionary {
	public interface IRemoved : ION.Meta.IEvent, IDictionaryChanged {
		
		object Key { get; }
		
		object Value { get; }

	}

	public interface IRemoved<TKey, TValue> : ION.Meta.IEvent, IDictionaryChanged, IRemoved {

		new TKey Key { get; }

		new TValue Value { get; }

	}
	

}
