/*
 * Contract for objects stored under an ID as a Hashtable, with a Hashtable of default values.
 */
using UnityEngine;
using System.Collections;

public interface IStorable {
	string storageID {get;}
	Hashtable storageData {get;set;}
	Hashtable storageDataDefaults {get;}
}
