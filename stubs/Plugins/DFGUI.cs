// Stand-in for the GUI plug-in's controls (dfControl, dfPanel, dfButton, dfLabel, dfRichTextLabel,
// dfGUIManager). Nothing is drawn: a control keeps its text, sprite, position and visibility.
using UnityEngine;

public class dfControl : MonoBehaviour {
	bool visible = true;

	public Vector3 Position { get; set; }

	/// <summary>Shown, its object active in the hierarchy, and every parent control visible.</summary>
	public bool IsVisible {
		get {
			dfControl parent = transform.parent ? transform.parent.GetComponent<dfControl>() : null;
			return visible && gameObject.activeInHierarchy && (!parent || parent.IsVisible);
		}
		set { visible = value; }
	}

	public void Show() {
		visible = true;
	}

	public void Hide() {
		visible = false;
	}
}

public class dfPanel : dfControl {
}

public class dfButton : dfControl {
	public string Text { get; set; }
	public string BackgroundSprite { get; set; }
}

public class dfLabel : dfControl {
	public string Text { get; set; }
}

public class dfRichTextLabel : dfControl {
	public string Text { get; set; }
}

public class dfGUIManager : MonoBehaviour {
	public int FixedHeight { get; set; }
}
