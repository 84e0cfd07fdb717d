/*
 * Saves a queue of waypoint objects to an XML file under the project's Resources folder and loads
 * such files back as positions. Each position becomes one Pos element holding "x,y,z" with two
 * decimals in invariant culture, which the loader splits on commas and parses with XmlConvert.
 * SaveWaypoints writes to a path under Assets, while LoadWaypoints reads the same file as a
 * TextAsset through Resources.
 */
using UnityEngine; 
using System.Collections; 
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.IO;
using System.Xml;

public class WaypointManager : MonoBehaviour 
{
	public WaypointManager()
    {
    }

	public static void SaveWaypoints( Queue<GameObject> _waypoints, string _sceneId )
	{
		if( _waypoints == null )
		{
			return;
		}
		
		XmlTextWriter xmlWriter = null; 
		try
		{
			xmlWriter = new XmlTextWriter("Assets/Resources/Xml/Waypoints/" + _sceneId + ".xml", Encoding.UTF8); 
			xmlWriter.WriteStartElement("Waypoints");
			xmlWriter.WriteString("\n");
			
			foreach( GameObject point in _waypoints ) 
			{
				xmlWriter.WriteStartElement("Pos");
				// For example, a position of (1.234, -2, 3.5) is written as "1.23,-2.00,3.50".
				xmlWriter.WriteString(point.transform.position.x.ToString("#.00", CultureInfo.InvariantCulture) + "," + point.transform.position.y.ToString("#.00", CultureInfo.InvariantCulture) + "," + point.transform.position.z.ToString("#.00", CultureInfo.InvariantCulture));
				xmlWriter.WriteEndElement();
				xmlWriter.WriteString("\n");
			}
			xmlWriter.WriteEndElement(); 
			xmlWriter.WriteString("\n");
			Debug.Log("Saved " + _waypoints.Count + " waypoints");
		} 
		catch (System.Exception e)
		{
			Debug.LogError("Save level waypoints failed: " + e.Message);
		} 
		finally
		{
			// The writer is closed even after a failure, which flushes what was already written.
			if (xmlWriter != null)
			{
				xmlWriter.Close();
			}
		}
	}

	public static Queue<Vector3> LoadWaypoints( string _sceneId )
	{
		if( string.IsNullOrEmpty( _sceneId ) )
		{
			return null;
		}
		
		XmlTextReader xmlReader = null;
        
		TextAsset textAsset;
		byte[] byteArray;
		MemoryStream memoryStream;
		Vector3 waypoint;
		string value;
		string[] coordinates;
		Queue<Vector3> waypoints;
        
        try
        {
			// The path has no extension and is relative to a Resources folder; a missing asset
			// leaves textAsset null, so reading its text throws into the catch, which returns
			// null.
			textAsset = Resources.Load("Xml/Waypoints/" + _sceneId) as TextAsset;
			byteArray = System.Text.Encoding.UTF8.GetBytes(textAsset.text);
			memoryStream = new MemoryStream(byteArray);
			xmlReader = new XmlTextReader(memoryStream);
			xmlReader.XmlResolver = null;
        }
        catch (System.Exception e)
        {
	        Debug.LogError("Load level waypoints failed: " + e.Message);
			return null;
        }
        
		value = string.Empty;
		waypoints = new Queue<Vector3>();
        xmlReader.ReadToFollowing("Waypoints");
		while(xmlReader.Read())
		{
			// ReadElementContentAsString leaves the reader on the node after the end of the Pos
			// element, the newline text written between elements, which the next Read steps past.
			if (xmlReader.Name == "Pos")
			{
	            value = xmlReader.ReadElementContentAsString();
	            
	            // A value with fewer than three parts throws outside the try, so the exception
	            // leaves this method.
	            coordinates = value.Split(new char[]{','});
	            waypoint.x = System.Xml.XmlConvert.ToSingle(coordinates[0]);
	            waypoint.y = System.Xml.XmlConvert.ToSingle(coordinates[1]);
	            waypoint.z = System.Xml.XmlConvert.ToSingle(coordinates[2]);
	            waypoints.Enqueue(waypoint);
			}
		}

		if (xmlReader != null)
		{
			xmlReader.Close();
		}

		return waypoints;
	}
}
