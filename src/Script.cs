/*
 * Loads a named TextAsset through Resources and deserializes its XML into a ScriptInXML, whose Act
 * elements become an array of acts with Background, Title and Line attributes. Load reports
 * whether at least one act was read, and LoadedActs returns that same array, so Load must run
 * first.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public partial class Script {
 
  private ScriptInXML m_scriptInXML = null;

  public Script() {
  }
 
  protected void LoadFromXML( TextAsset textAsset) {
    var ms = new MemoryStream(textAsset.bytes);
    var sr = new StreamReader(ms);
    var serializer = new XmlSerializer(typeof(ScriptInXML));
    this.m_scriptInXML = serializer.Deserialize(sr) as ScriptInXML;
    sr.Close();
    sr.Dispose();
    ms.Close();
    ms.Dispose();
  }

  public bool Load(string strScriptTextAsset) {
    var textAsset = Resources.Load(strScriptTextAsset, typeof(TextAsset)) as TextAsset ;
    this.LoadFromXML(textAsset);
    // Acts starts as an empty array, so a document without Act elements returns false instead of
    // failing here.
    return (m_scriptInXML.Acts.Length > 0);
  }

  public ScriptInXML.Act[] LoadedActs() {
    return m_scriptInXML.Acts;
  }
}
public partial class Script {

  [XmlRoot("Script")]
  public class ScriptInXML {
    private ScriptInXML.Act[] m_allActs = new ScriptInXML.Act[0];

    /// <summary>
    /// The serializer collects each repeated Act element under the Script root into this array.
    /// </summary>
    [XmlElement("Act")]
    public ScriptInXML.Act[] Acts {
      get {
        return m_allActs;
      }
      set {
        m_allActs = value;
      }
    }

    public partial class Act {
      [XmlAttribute("Background")]
      public string m_strBackground = null;

      [XmlAttribute("Title")]
      public string m_strTitle = null;

      [XmlAttribute("Line")]
      public string m_strLine = null;

      public string Background {
        get { return this.m_strBackground; }
      }

      public string Title {
        get { return m_strTitle; }
      }

      public string Line { get { return m_strLine; } }

      public bool IsValid() {
        return true;
      }
    } // end of the partial class Script.ScriptInXML.Act
  } // end of the class Script.ScriptInXML
} // end of the partial class Script
