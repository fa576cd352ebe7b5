/*
 * Dictionary-change event contracts: an untyped base, an internal key and value view, and a
 * generic variant that types the dictionary.
 */
using System.Collections.Generic;

namespace ION.SyncCollections.Events.Dictionary {
	public interface IDictionaryChanged : ION.Meta.IEvent {
		
		object Dictionary { get; }

	}
	
	internal interface IDictionaryChangedInternal {

		object Dictionary { get; }
		
		object Key { get; }
		
		object Value { get; }

	}

	public interface IDictionaryChanged<TDictionary> : ION.Meta.IEvent, IDictionaryChanged {

		new TDictionary Dictionary { get; }

	}



}
