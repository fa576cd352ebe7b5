/*
 * Converts object graphs to and from property-list style XML text that adds extension elements and
 * attributes under a private namespace with the prefix x. Thaw and Freeze wrap a one-shot Thawer
 * or Freezer and pass along the calling assembly, which decides whether custom type names are
 * written short or assembly-qualified. Freezer walks a value recursively and writes each supported
 * kind as one element, numbering lists and dictionaries so that repeat references become ref
 * elements. Thawer reads the same shapes back, mapping those numbers and type names to
 * already-built objects and loaded types. Both sides must agree on element names, refId numbering
 * and the type-name encoding.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Reflection;
using System.Globalization;
using UnityEngine;
using Collections = System.Collections;

/**
   
   Store.Thaw() - deserializes an object from an XML text string
   Store.Freeze() - serializes an object to an XML text string
*/

public class Store {

  /// <summary>
  /// Namespace URI that the x prefix is bound to for all extension elements and attributes; the
  /// Thawer matches attributes against the same value.
  /// </summary>
  const string kValbefenNameSpace = "http://valbefen.dk/namespaces/plistExtensions";

  public Store() {
  }
  
  // Deserialization
  public static object Thaw(string text) {
    // GetCallingAssembly must run here, in the public entry point, so that it reports the user's
    // assembly rather than Store's own.
    Assembly caller = Assembly.GetCallingAssembly();
    return new Thawer(text, caller).Parse();
  }
  
  // Serialization
  public static string Freeze(object o) {
    Assembly caller = Assembly.GetCallingAssembly();
    // ToString on the Freezer closes the root element and the document before reading the buffered
    // text back.
    return new Freezer(caller).Add(o).ToString();
  }
  
  public static object Thaw(Stream file) {
    Assembly caller = Assembly.GetCallingAssembly();
    return new Thawer(file, caller).Parse();      
  }

  public static void Freeze(object o, Stream file) {
    Assembly caller = Assembly.GetCallingAssembly();
    // Finish closes the XML and flushes, but the stream stays open and remains the caller's to
    // close.
    new Freezer(file, caller).Add(o).Finish();
  }

  // Helpers
  class Freezer {
    /// <summary>
    /// Either a private MemoryStream that ToString reads back, or the caller's stream.
    /// </summary>
    Stream stream;
    XmlTextWriter writer;
    /// <summary>
    /// Maps each list, array or dictionary already written to its refId, so a second occurrence is
    /// written as a reference instead of being expanded again.
    /// </summary>
    Collections.Hashtable refCache;
    /// <summary>
    /// Maps a type name to the small number it was first written with, so later uses write only
    /// ref!number.
    /// </summary>
    Collections.Hashtable typeCache;
    Assembly caller;

    /// <summary>
    /// Starts the document right away, so every Add call writes inside the open plist root.
    /// </summary>
    public Freezer(Assembly i_Caller) {
      caller = i_Caller;
      stream = new MemoryStream();
      writer = new XmlTextWriter(stream, new UTF8Encoding());
      refCache = new Collections.Hashtable();
      typeCache = new Collections.Hashtable();
      
      writer.WriteStartDocument();
      writer.WriteDocType("plist", "-//Apple Computer//DTD PLIST 1.0//EN", "http://www.apple.com/DTDs/PropertyList-1.0.dtd", null);
      writer.WriteStartElement("plist");
      writer.WriteAttributeString("version", "1.0");
      // Declares the x prefix once on the root so that every nested extension element and
      // attribute can use it.
      writer.WriteAttributeString("xmlns", "x", null, kValbefenNameSpace);
    }
    public Freezer(Stream i_Stream, Assembly i_caller) {
      caller = i_caller;
      stream = i_Stream;
      writer = new XmlTextWriter(stream, new UTF8Encoding());
      refCache = new Collections.Hashtable();
      typeCache = new Collections.Hashtable();
      
      writer.WriteStartDocument();
      writer.WriteDocType("plist", "-//Apple Computer//DTD PLIST 1.0//EN", "http://www.apple.com/DTDs/PropertyList-1.0.dtd", null);
      writer.WriteStartElement("plist");
      writer.WriteAttributeString("version", "1.0");
      writer.WriteAttributeString("xmlns", "x", null, kValbefenNameSpace);
    }

    /// <summary>
    /// Returns a fixed short name for common primitives and their one-dimensional arrays. Any other
    /// type is written as "number:name" the first time and "ref!number" afterwards. For example,
    /// the first custom enum MyGame.Mode becomes "0:MyGame.Mode", a second custom type becomes
    /// "1:…", and MyGame.Mode again becomes "ref!0".
    /// </summary>
    string GetTypeName(Type type) {
      if (type == typeof(int)) {
        return "int";
      } else if (type == typeof(bool)) {
        return "bool";
      } else if (type == typeof(byte)) {
        return "byte";
      } else if (type == typeof(char)) {
        return "char";
      } else if (type == typeof(decimal)) {
        return "decimal";
      } else if (type == typeof(double)) {
        return "double";
      } else if (type == typeof(float)) {
        return "float";
      } else if (type == typeof(int)) {
        return "int";
      } else if (type == typeof(long)) {
        return "long";
      } else if (type == typeof(sbyte)) {
        return "sbyte";
      } else if (type == typeof(short)) {
        return "short";
      } else if (type == typeof(uint)) {
        return "uint";
      } else if (type == typeof(ulong)) {
        return "ulong";
      } else if (type == typeof(ushort)) {
        return "ushort";
      } else if (type == typeof(int[])) {
        return "int[]";
      } else if (type == typeof(Collections.Hashtable[])) {
        return "Hashtable[]";
      } else if (type == typeof(Collections.ArrayList[])) {
        return "ArrayList[]";
      } else if (type == typeof(bool[])) {
        return "bool[]";
      } else if (type == typeof(byte[])) {
        return "byte[]";
      } else if (type == typeof(char[])) {
        return "char[]";
      } else if (type == typeof(decimal[])) {
        return "decimal[]";
      } else if (type == typeof(double[])) {
        return "double[]";
      } else if (type == typeof(float[])) {
        return "float[]";
      } else if (type == typeof(int[])) {
        return "int[]";
      } else if (type == typeof(long[])) {
        return "long[]";
      } else if (type == typeof(sbyte[])) {
        return "sbyte[]";
      } else if (type == typeof(short[])) {
        return "short[]";
      } else if (type == typeof(uint[])) {
        return "uint[]";
      } else if (type == typeof(ulong[])) {
        return "ulong[]";
      } else if (type == typeof(ushort[])) {
        return "ushort[]";
      }
    
      // Types from other assemblies keep their assembly-qualified name so that Type.GetType can
      // load them on thaw.
      string typeName = type.AssemblyQualifiedName;
      
      // The Thawer also searches the caller's assembly and Store's assembly, so the shorter
      // ToString name is enough for types defined there.
      if (type.Assembly == caller || type.Assembly == typeof(Store).Assembly) {
        typeName = type.ToString();
      }
      
      if (typeCache[typeName] != null) {
        return string.Format("ref!{0}", (int)typeCache[typeName]);
      }

      // The count before insertion becomes the number, so numbering starts at 0 and rises by one
      // for each new name.
      typeCache[typeName] = typeCache.Count;
      return string.Format("{0}:{1}", (int)typeCache[typeName], typeName);
    }

    /// <summary>
    /// Dispatches on the runtime type. The order matters: int is the only integral type written
    /// without a type attribute, ArrayList is tested before the general array case, and IStorable
    /// is tested before Component so that a component implementing it is stored as its data.
    /// </summary>
    public Freezer Add(object o) {
      if(o == null) {
        return Add();
      }

      if (o is int) { 
	      return Add((int)o);
      } else if (o is short || o is long || o is IntPtr || o is byte || o is ushort || o is uint || o is ulong  || o is UIntPtr || o is sbyte) {
	      return AddCustomInteger(o);	
      } else if (o is float) { 
	      return Add((float)o);
      } else if (o is double) { 
        // double and decimal go through the typed real path, while float alone uses the plain real
        // element.
        return AddCustomReal(o);
      } else if (o is decimal) { 
        return AddCustomReal(o);
      } else if (o is string) { 
	      return Add((string)o);
      } else if (o is char) { 
        return Add((char)o);
      } else if (o is bool) { 
        return Add((bool)o);
      } else if (o is Collections.ArrayList) {
	      return Add((Collections.ArrayList)o);
      } else if (o.GetType().IsArray) {
        return Add((Array)o);
      } else if (o is Collections.Hashtable) {
        return Add((Collections.Hashtable)o);
      } else if (o is Vector3) {
        return Add((Vector3)o);
      } else if (o is Vector4) {
        return Add((Vector4)o);
      } else if (o is Quaternion) {
        return Add((Quaternion)o);
      } else if (o is Color) {
        return Add((Color)o);
      } else if (o is Enum) {
        return Add((Enum)o);
      } else if (o is IStorable) {
        // Only storageData is written, so thawing gives back that data and not the original
        // object.
        return Add(((IStorable)o).storageData);
      } else if (o is Component) {
        return Add((Component)o);
      } else if (o is GameObject) {
        return Add((GameObject)o);
      } else {
        // An unsupported value is logged and then written as x:null, so the output stays well
        // formed and a later thaw reads null in its place.
        Debug.LogError(string.Format("Type {0} is not supported by the serializer.", o.GetType()));
      }
      
      return Add();
    }
        
    public Freezer Add() {
      // Null is written as an empty x:null element, which ParseNull reads back as null.
      writer.WriteStartElement("x", "null", kValbefenNameSpace);
      writer.WriteEndElement();
      return this;
    }

    public Freezer Add(int i) {
      writer.WriteElementString("integer", i.ToString());
      return this;
    }
    
    public Freezer Add(float f) {
      // The "R" round-trip format writes enough digits for float.Parse to rebuild the same value.
      writer.WriteElementString("real", f.ToString("R"));
      return this;
    }

    /// <summary>
    /// Writes the value with the invariant culture and a type attribute, so the Thawer can convert
    /// the text back to the exact type, for example 2.5 as a double.
    /// </summary>
    public Freezer AddCustomReal(object f) {
      Type type = f.GetType();
      writer.WriteStartElement("real");
      writer.WriteAttributeString("x", "type", kValbefenNameSpace, GetTypeName(type));
      writer.WriteString(Convert.ToString(f, CultureInfo.InvariantCulture));
      writer.WriteEndElement();
      return this;
    }
    
    public Freezer AddCustomInteger(object i) {
      Type type = i.GetType();
      writer.WriteStartElement("integer");
      writer.WriteAttributeString("x", "type", kValbefenNameSpace, GetTypeName(type));
      writer.WriteString(Convert.ToString(i, CultureInfo.InvariantCulture));
      writer.WriteEndElement();
      return this;
    }

    public Freezer Add(string s) {
      // A string is written as plain text content, and the XmlTextWriter escapes any markup
      // characters in it.
      writer.WriteElementString("string", s);
      return this;
    }
    
    public Freezer Add(char c) {
      // Uses an extension element so that ParseChar returns a char rather than a one-letter
      // string.
      writer.WriteStartElement("x", "char", kValbefenNameSpace);
      writer.WriteString(c.ToString());
      writer.WriteEndElement();
      return this;
    }

    public Freezer AddKey(string s) {
      writer.WriteElementString("key", s);
      return this;
    }

    /// <summary>
    /// String keys use the standard key element. Any other key is wrapped in x:key around its full
    /// serialized value, which ParseDict unwraps.
    /// </summary>
    public Freezer AddKey(object o) {
      if(o is string) {
        return AddKey((string)o);
      }
      writer.WriteStartElement("x", "key", kValbefenNameSpace); // Hack
      Add(o);
      writer.WriteEndElement();
      return this;
    }

    /// <summary>
    /// Booleans are empty true or false elements, and the element name alone carries the value.
    /// </summary>
    public Freezer Add(bool f) {
      if (f) {
        writer.WriteElementString("true", string.Empty);
      } else {
        writer.WriteElementString("false", string.Empty);
      }
      return this;
    }

    /// <summary>
    /// The three components are written as plain real elements, so on thaw they come back as floats
    /// in x, y, z order.
    /// </summary>
    public Freezer Add(Vector3 v) {
      writer.WriteStartElement("x", "vector3", kValbefenNameSpace); // Hack
      Add(v.x);
      Add(v.y);
      Add(v.z);
      writer.WriteEndElement();
      return this;
    }

    /// <summary>
    /// A component is identified by its type and the slash-separated names from the root of its
    /// hierarchy down to its own game object.
    /// </summary>
    public Freezer Add(Component c) {
      Type type = c.GetType();
      
      writer.WriteStartElement("x", "go", kValbefenNameSpace); // Hack
      writer.WriteAttributeString("x", "type", kValbefenNameSpace, GetTypeName(type));
      
      // add the transform path to ourselves and parents
      string path = "/" + c.name;
      // Walks up the parent chain, prepending each name. For example, Self under Child under Root
      // gives "/Root/Child/Self".
      Transform parent = c.transform.parent;
      while(parent != null) {
        path = "/" + parent.name + path;
        parent = parent.parent;
      }
      
      // Thawing looks up this path with GameObject.Find, so it can only find objects that are in
      // the scene at that time.
      writer.WriteString(path);
      writer.WriteEndElement();
      return this;
    }

    /// <summary>
    /// Same encoding as a component, but with the GameObject type, which tells ParseGameObject to
    /// return the object itself.
    /// </summary>
    public Freezer Add(GameObject c) {
      Type type = c.GetType();
      
      writer.WriteStartElement("x", "go", kValbefenNameSpace); // Hack
      writer.WriteAttributeString("x", "type", kValbefenNameSpace, GetTypeName(type));
      
      // add the transform path to ourselves and parents
      string path = "/" + c.name;
      Transform parent = c.transform.parent;
      while(parent != null) {
        path = "/" + parent.name + path;
        parent = parent.parent;
      }
      
      writer.WriteString(path);
      writer.WriteEndElement();
      return this;
    }
    
    public Freezer Add(Vector4 v) {
      writer.WriteStartElement("x", "vector4", kValbefenNameSpace); // Hack
      Add(v.x);
      Add(v.y);
      Add(v.z);
      Add(v.w);
      writer.WriteEndElement();
      return this;
    }

    public Freezer Add(Quaternion v) {
      writer.WriteStartElement("x", "quaternion", kValbefenNameSpace); // Hack
      Add(v.x);
      Add(v.y);
      Add(v.z);
      Add(v.w);
      writer.WriteEndElement();
      return this;
    }

    public Freezer Add(Color v) {
      writer.WriteStartElement("x", "color", kValbefenNameSpace); // Hack
      Add(v.r);
      Add(v.g);
      Add(v.b);
      Add(v.a);
      writer.WriteEndElement();
      return this;
    }
    
    public Freezer Add(Enum e) {
      Type type = e.GetType();
      writer.WriteStartElement("x", "enum", kValbefenNameSpace); // Hack
      writer.WriteAttributeString("x", "type", kValbefenNameSpace, GetTypeName(type));
      // The "F" format writes member names, with flag combinations joined by ", " as in "Read,
      // Write", which Enum.Parse accepts back.
      writer.WriteString(Enum.Format(type, e, "F"));
      writer.WriteEndElement();
      return this;
    }

    /// <summary>
    /// refIds come from one counter shared by lists, arrays and dictionaries, since refCache.Count
    /// grows with every container written.
    /// </summary>
    public Freezer Add(Collections.ArrayList a) {
      if (refCache[a] != null) {
        writer.WriteStartElement("x", "arrayRef", kValbefenNameSpace);    // Hack
        writer.WriteAttributeString("x", "refId", kValbefenNameSpace, refCache[a].ToString());
      } else {
        // The number is stored before the children are written, so a list that contains itself is
        // written as an arrayRef to its own id instead of recursing forever.
        refCache[a] = refCache.Count;
        writer.WriteStartElement("array");
        writer.WriteAttributeString("x", "refId", kValbefenNameSpace, refCache[a].ToString());

	      foreach (object o in a) {
	        Add(o);
        }
      }
      
      writer.WriteEndElement();
      
      return this;
    }

    /// <summary>
    /// Arrays also record their type, so the Thawer can rebuild a typed array, such as an int[],
    /// rather than an ArrayList.
    /// </summary>
    public Freezer Add(Array a) {
      if(refCache[a] != null) {
        writer.WriteStartElement("x", "arrayRef", kValbefenNameSpace);    // Hack
        writer.WriteAttributeString("x", "refId", kValbefenNameSpace, refCache[a].ToString());
      } else {
        refCache[a] = refCache.Count;
        writer.WriteStartElement("array");
        writer.WriteAttributeString("x", "refId", kValbefenNameSpace, refCache[a].ToString());
        // For arrays of custom types, GetTypeName also gives this type a number in the type table.
        writer.WriteAttributeString("x", "type", kValbefenNameSpace, GetTypeName(a.GetType()));

	      foreach (object o in a) { 
          Add(o);
        }
      }

      writer.WriteEndElement();
      
      return this;
    }

    /// <summary>
    /// Each entry is written as a key element followed by its value, in the Hashtable's own
    /// enumeration order.
    /// </summary>
    public Freezer Add(Collections.Hashtable h) {
      if (refCache[h] != null) {
        writer.WriteStartElement("x", "dictRef", kValbefenNameSpace);    // Hack
        writer.WriteAttributeString("x", "refId", kValbefenNameSpace, refCache[h].ToString());
      } else {
        refCache[h] = refCache.Count;
        writer.WriteStartElement("dict");
        writer.WriteAttributeString("x", "refId", kValbefenNameSpace, refCache[h].ToString());

	      // The key is written before the value, and ParseDict relies on reading them in that
	      // order.
	      foreach (Collections.DictionaryEntry kvp in h) {
	        AddKey(kvp.Key);
          Add(kvp.Value);
        }
      }
      
      writer.WriteEndElement();
      return this;
    }

    /// <summary>
    /// Closes the plist root opened by the constructor and then the document, so it must be called
    /// once, after the last Add.
    /// </summary>
    public void Finish() {
      writer.WriteEndElement();
      writer.WriteEndDocument();
      writer.Flush();
    }
    
    /// <summary>
    /// Finishes the document and then reads it back, so Add must not be called after this.
    /// </summary>
    public override string ToString() {
      Finish();
      
      // Rewinds the buffer to the start, because writing left the position at its end.
      stream.Seek(0, SeekOrigin.Begin);
      StreamReader sr = new StreamReader(stream);
      return sr.ReadToEnd();
    }
  }

  /// <summary>
  /// Reads one value from the XML, and its refCache and typeCache mirror the ids that the Freezer
  /// assigned while writing.
  /// </summary>
  class Thawer {
    static System.Collections.Generic.Dictionary<string, int> br;
    
    Assembly caller;
    Stream stream;
    XmlTextReader reader;
    Collections.Hashtable refCache;
    Collections.Hashtable typeCache;

    /// <summary>
    /// Copies the text into a MemoryStream, using StreamWriter's default UTF-8, then rewinds it so
    /// the reader starts at the beginning.
    /// </summary>
    public Thawer(string data, Assembly i_Caller) {
      caller = i_Caller;
      stream = new MemoryStream();
      StreamWriter sw = new StreamWriter(stream);
      sw.Write(data);
      sw.Flush();
      stream.Seek(0, SeekOrigin.Begin);
      reader = new XmlTextReader(stream);
      // With no resolver, external resources such as the DOCTYPE's DTD are not fetched.
      reader.XmlResolver = null;
      reader.WhitespaceHandling = WhitespaceHandling.Significant;
      // Moves the reader onto the first node, because Parse expects reader to already point at the
      // node it will handle.
      Read();
      refCache = new Collections.Hashtable();
      typeCache = new Collections.Hashtable();
    }
    
    public Thawer(Stream i_Stream, Assembly i_Caller) {
      caller = i_Caller;
      stream = i_Stream;
      reader = new XmlTextReader(stream);
      reader.XmlResolver = null;
      reader.WhitespaceHandling = WhitespaceHandling.Significant;
      Read();
      refCache = new Collections.Hashtable();
      typeCache = new Collections.Hashtable();
    }

    /// <summary>
    /// Reverses Freezer.GetTypeName. A "number:name" definition is loaded and cached under
    /// "ref!number", and a later "ref!number" is answered from the cache.
    /// </summary>
    Type GetType(string typeName) {
      switch (typeName) {
      case "int":
        return typeof(int);
      case "bool":
        return typeof(bool);
      case "byte":
        return typeof(byte);
      case "char":
        return typeof(char);
      case "decimal":
        return typeof(decimal);
      case "double":
        return typeof(double);
      case "float":
        return typeof(float);
      case "long":
        return typeof(long);
      case "sbyte":
        return typeof(sbyte);
      case "short":
        return typeof(short);
      case "uint":
        return typeof(uint);
      case "ulong":
        return typeof(ulong);
      case "ushort":
        return typeof(ushort);
      case "int[]":
        return typeof(int[]);
      case "Hashtable[]":
        return typeof(Collections.Hashtable[]);
      case "ArrayList[]":
        return typeof(Collections.ArrayList[]);
      case "bool[]":
        return typeof(bool[]);
      case "byte[]":
        return typeof(byte[]);
      case "char[]":
        return typeof(char[]);
      case "decimal[]":
        return typeof(decimal[]);
      case "double[]":
        return typeof(double[]);
      case "float[]":
        return typeof(float[]);
      case "long[]":
        return typeof(long[]);
      case "sbyte[]":
        return typeof(sbyte[]);
      case "short[]":
        return typeof(short[]);
      case "uint[]":
        return typeof(uint[]);
      case "ulong[]":
        return typeof(ulong[]);
      case "ushort[]":
        return typeof(ushort[]);
      default:
        // A "number:name" definition is never a key in this cache, so it always goes through
        // loading. Only "ref!" names are found here.
        if (typeCache[typeName] == null) {
          // The split is limited to 2 parts, so a colon inside the type name stays in parts[1].
          string[] parts = typeName.Split(new char[] { ':' }, 2);
          // Tries the assembly-qualified or core-library name first, then the caller's assembly,
          // then Store's, which matches the short names that the Freezer writes for the caller's
          // and Store's types.
          Type result = Type.GetType(parts[1]);
          if (result == null) {
            result = caller.GetType(parts[1]);
          }
          if (result == null) {
            result = typeof(Store).Assembly.GetType(parts[1]);
          }
          if (result == null) {
            throw new System.Exception(string.Format("Could not load type {0}", parts[1]));
          }
          // Cached under the same key that later ref! occurrences of this type will use.
          typeCache[string.Format("ref!{0}", parts[0])] = result;
          return result;
        } else {
          return (Type)typeCache[typeName];
        }
      }
    }

    /// <summary>
    /// Advances to the next node, skipping whitespace nodes, so the parse methods never have to
    /// handle them.
    /// </summary>
    void Read() {
      reader.Read();
      while (reader.NodeType == XmlNodeType.Whitespace) {
        reader.Read();
      }
    }

    /// <summary>
    /// Returns the first value it reaches, so the same method parses the whole document and each
    /// child value inside arrays and dictionaries. The plist element is stepped into, and reaching
    /// an end tag with nothing parsed returns null.
    /// </summary>
    public object Parse() {
      // Counts plist elements entered, so the end tag that closes them ends the parse.
      int depth = 0;
      object result = null;
      while (!reader.EOF) {
        switch (reader.NodeType) {
        case XmlNodeType.Element:
          string refId = reader.GetAttribute("refId", kValbefenNameSpace);
          // Steps into the root without returning, so the next loop pass parses the value inside
          // it.
          if (reader.Name == "plist") {
            depth++;
            Read();
            continue;
          } else if (reader.Name == "array") {
            return ParseArray(refId);
          } else if (reader.Name == "dict") {
            return ParseDict(refId);
          } else if (reader.LocalName == "arrayRef" || reader.LocalName == "dictRef" || reader.LocalName == "objectRef") {
            return ParseRef(refId);
          } else if (reader.Name == "string") {
	          return ParseString();
          } else if (reader.LocalName == "char") {
	          return ParseChar();
	        } else if (reader.Name == "real") {
            return ParseReal();
          } else if (reader.Name == "integer") {
            return ParseInteger();
          } else if (reader.Name == "true") {
            return ParseTrue();
          } else if (reader.Name == "false") {
            return ParseFalse();
          } else if (reader.LocalName == "null") {
            return ParseNull();
          } else if (reader.LocalName == "vector3") {
            return ParseVector3();
          } else if (reader.LocalName == "vector4") {
            return ParseVector4();
          } else if (reader.LocalName == "quaternion") {
            return ParseQuaternion();
          } else if (reader.LocalName == "color") {
            return ParseColor();
          } else if (reader.LocalName == "enum") {
            return ParseEnum();
          } else if (reader.LocalName == "go") {
            return ParseGameObject();
          } else {
            Debug.LogError(("Unknown tag: "+ reader.Name));
          }
          // After an unknown tag is logged, only that tag node is skipped, and the loop goes on to
          // whatever follows.
          Read();
          break;
        case XmlNodeType.EndElement:
          // An end tag with no value parsed yet, such as the one closing an empty plist, ends the
          // parse with null.
          depth--;
          if (depth <= 0) {
            return result;
          }
          Read();
          break;
        case XmlNodeType.Whitespace:
        case XmlNodeType.Text:
        case XmlNodeType.Comment:
        case XmlNodeType.DocumentType:
        case XmlNodeType.XmlDeclaration:
          Read();
          break;
        default:
          Debug.LogError(string.Format("Unexpected {0} node: {1}", reader.NodeType, reader.Name));
          Read();
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// The children must be plain real elements, which thaw as floats. Any other element type makes
    /// the (float) unboxing cast throw.
    /// </summary>
    public Vector3 ParseVector3() {
      Collections.ArrayList list = ParseArrayImpl();
      return new Vector3((float)list[0], (float)list[1], (float)list[2]);
    }
    
    public Vector4 ParseVector4() {
      Collections.ArrayList list = ParseArrayImpl();
      return new Vector4((float)list[0], (float)list[1], (float)list[2], (float)list[3]);
    }

    public Quaternion ParseQuaternion() {
      Collections.ArrayList list = ParseArrayImpl();
      return new Quaternion((float)list[0], (float)list[1], (float)list[2], (float)list[3]);
    }

    public Color ParseColor() {
      Collections.ArrayList list = ParseArrayImpl();
      return new Color((float)list[0], (float)list[1], (float)list[2], (float)list[3]);
    }
    
    /// <summary>
    /// The children are read as an ArrayList, then copied into a typed array when the type
    /// attribute names an array type. For example, int[] with children 1 and 2 becomes new int[]
    /// {1, 2}.
    /// </summary>
    public object ParseArray(string refId) {
      string typeName = reader.GetAttribute("type", kValbefenNameSpace);
      Type type = null;
      if (typeName != null) {
        type = GetType(typeName);
      }
      object result = ParseArrayImpl();
      // Element types of arrays like Hashtable[] also get a typed copy, and every child must fit
      // the element type for CopyTo to succeed.
      if (type != null && type.GetElementType() != null) {
        Array array = Array.CreateInstance(type.GetElementType(), ((Collections.ArrayList)result).Count);
        ((Collections.ArrayList)result).CopyTo(array, 0);
        result = array;
      }
      // Overwrites the ArrayList that ParseArrayImpl cached under this id, so references after the
      // array resolve to the final object, while a reference inside the array itself resolves to
      // the ArrayList.
      if (refId != null) {
        refCache[refId] = result;
      }
      return result;
    }

    /// <summary>
    /// Reads children until the matching end tag and consumes that tag. Vector, quaternion and
    /// color elements use it too, although they carry no refId.
    /// </summary>
    public Collections.ArrayList ParseArrayImpl() {
      Collections.ArrayList list = new Collections.ArrayList();
      string refId = reader.GetAttribute("refId", kValbefenNameSpace);
      // Registered before the children are parsed, so an arrayRef inside the list can resolve to
      // the list while it is still being filled.
      if (refId != null) {
        refCache[refId] = list;
      }

      // An empty element such as <array/> has no end tag, so it returns an empty list after
      // stepping past it.
      if (reader.IsEmptyElement) {
        Read();
        return list;
      }

      Read();
      while (!reader.EOF) {
        if (reader.NodeType == XmlNodeType.EndElement) {
          Read();
          return list;
        }

        list.Add(Parse());
      }

      return list;
    }
    
    /// <summary>
    /// Registers the table under its refId before reading entries, so a dictRef inside it resolves
    /// to the same table. Each key element is followed by a call to Parse for the value.
    /// </summary>
    public Collections.Hashtable ParseDict(string refId) {
      Collections.Hashtable ht = new Collections.Hashtable();
      
      if (refId != null) {
        refCache[refId] = ht;
      }
      if (reader.IsEmptyElement) {
        Read();
        return ht;
      }

      Read();
      object key = null;
      while (!reader.EOF) {
        if (reader.NodeType == XmlNodeType.Element) {
          // A plain key element holds text, so ParseString reads it and consumes its end tag.
          if (reader.Name == "key") {
            key = ParseString();
          } else if (reader.LocalName == "key") { // Hack. Not optimal, should be x:key
            Read();
            key = Parse();
            Read();
          } else {
            Read();
          }
        } else if (reader.NodeType == XmlNodeType.EndElement) {
          Read();
          return ht;
        } else {
          Read();
        }

        // The value following the key is stored under the most recent key, so a later duplicate
        // key replaces the earlier value.
        ht[key] = Parse();
      }

      return ht;
    }

    /// <summary>
    /// Collects text, CDATA and whitespace up to the element's end tag and consumes that tag. Any
    /// other nodes inside are skipped, and an empty element gives "".
    /// </summary>
    public string ParseString() {
      StringBuilder sb = new StringBuilder();
      if (reader.IsEmptyElement) {
        Read();
        return string.Empty;
      }

      Read();
      while (!reader.EOF) {
        if (reader.NodeType == XmlNodeType.EndElement) {
          Read();
          return sb.ToString();
        }

        if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA || reader.NodeType == XmlNodeType.Whitespace) {
          sb.Append(reader.Value);
        }
        Read();
      }
      
      return sb.ToString();
    }

    /// <summary>
    /// Takes the first character of the element's text, so the element must not be empty.
    /// </summary>
    public char ParseChar() {
      return ParseString()[0];  
    }

    /// <summary>
    /// With no type attribute the text is parsed as a float. Otherwise it is converted to the named
    /// type with a culture-independent NumberFormatInfo, the counterpart of the invariant culture
    /// used when writing.
    /// </summary>
    public object ParseReal() {
      string typeName = reader.GetAttribute("type", kValbefenNameSpace);
      Type type = null;
      if(typeName != null) {
        type = GetType(typeName);
      }
      
      if(typeName == null) {
        return float.Parse(ParseString());
      } else {
        if(type != null) {
          // For example, an x:type of "double" with text "2.5" gives the boxed double 2.5.
          return Convert.ChangeType(ParseString(), type, new NumberFormatInfo());
        } else {
          Debug.LogError(string.Format("Unsupported real type: {0}", typeName));
        }
      }
      return null;
    }
    
    public object ParseInteger() {
      string typeName = reader.GetAttribute("type", kValbefenNameSpace);
      Type type = null;
      if(typeName != null) {
        type = GetType(typeName);
      }
      
      if(typeName == null) {
        // An integer element without a type attribute came from a plain int, so it is parsed as an
        // int.
        return int.Parse(ParseString());
      } else {
        if(type != null) {
          return Convert.ChangeType(ParseString(), type, new NumberFormatInfo());
        } else {
          Debug.LogError(string.Format("Unsupported integer type: {0}", typeName));
        }
      }
      return null;
    }

    public object ParseEnum() {
      string typeName = reader.GetAttribute("type", kValbefenNameSpace);
      Type type = GetType(typeName);
      // Enum.Parse accepts the names, including comma-separated flag names, that Enum.Format "F"
      // wrote.
      return Enum.Parse(type, ParseString());
    }

    // A component or game object is written as the transform path to it
    public object ParseGameObject() {
      // The type attribute has to be read before ParseString moves the reader past the element.
      Type type = GetType(reader.GetAttribute("type", kValbefenNameSpace));
      GameObject go = GameObject.Find(ParseString());
      // A missing object gives null for either type, and when the type is GameObject the object
      // itself is returned.
      if (go == null || type == typeof(GameObject)) {
        return go;
      }
      return go.GetComponent(type);
    }
    
    /// <summary>
    /// The value comes from the element name alone. Any content is read and thrown away so that the
    /// reader ends up past the element.
    /// </summary>
    public bool ParseTrue() {
      if (reader.IsEmptyElement) {
        Read();
      } else {
        ParseString();
      }
      
      return true;
    }

    public bool ParseFalse() {
      if (reader.IsEmptyElement) {
        Read();
      } else {
        ParseString();
      }
      
      return false;
    }
    
    public object ParseNull() {
      if (reader.IsEmptyElement) {
        Read();
      } else {
        ParseString();
      }
      
      return null;
    }
      
    /// <summary>
    /// Returns the object already built under this refId, or null if that id has not been
    /// registered yet.
    /// </summary>
    public object ParseRef(string refId) {
      if (reader.IsEmptyElement) {
        Read();
      } else {
        ParseString();
      }
      // For an array with a type attribute, this is the typed array that ParseArray stored, not
      // the list that was built first.
      return refCache[refId];
    }
  }
}
