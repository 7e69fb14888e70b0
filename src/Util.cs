using UnityEngine;

/// <summary>
/// Finds children by name and lays the GUI out on a 960 by 540 layout, centred on x 480 and
/// scaled to the screen's height.
/// </summary>
public class Util {
	static private float s_fLayoutWidth = 960.0f;
	static private float s_fLayoutHeight = 540.0f;
	static private float s_fMargin = 10.0f;

	// Depth first, inactive children included.
	static public GameObject FindChild(GameObject parent, string name)
	{
		for(int i = 0; i < parent.transform.GetChildCount(); i++)
		{
			GameObject child = parent.transform.GetChild(i).gameObject;
			GameObject found = (child.name == name) ? child : FindChild(child, name);
			if(found != null)
			{
				return found;
			}
		}
		return null;
	}

	static private float GetScale()
	{
		return Screen.height/s_fLayoutHeight;
	}

	static private float GetOffset()
	{
		return (Screen.width-s_fLayoutWidth*GetScale())*0.5f;
	}

	static public void BeginGUI()
	{
		float scale = GetScale();
		GUI.matrix = Matrix4x4.TRS(new Vector3(GetOffset(), 0.0f, 0.0f), Quaternion.identity, new Vector3(scale, scale, 1.0f));
	}

	static public void EndGUI()
	{
		GUI.matrix = Matrix4x4.identity;
	}

	// The screen's left edge in the layout, less a margin.
	static public float GetLeft()
	{
		return -GetOffset()/GetScale()+s_fMargin;
	}

	static public float GetRight()
	{
		return (Screen.width-GetOffset())/GetScale()-s_fMargin;
	}
}
