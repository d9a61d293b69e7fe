// Stand-in for the EZ GUI controls that the game's scripts use. Nothing is drawn: the controls keep their values,
// and Click and Slide are how a user's press and drag reach them.
using System.Reflection;
using UnityEngine;

public interface IUIObject { }

public delegate void EZValueChangedDelegate(IUIObject obj);

public class SpriteText : MonoBehaviour
{
	public string Text = "";

	public void SetFont(TextAsset _Font, Material _Material)
	{
		gameObject.renderer.material = _Material;
	}
}

public class PackedSprite : MonoBehaviour
{
	private Color m_Color = Color.white;

	public Color Color { get { return m_Color; } }
	public void SetColor(Color _Color) { m_Color = _Color; }
	public void PlayAnim(int _iIndex) { }
}

public class UIProgressBar : MonoBehaviour, IUIObject
{
	public float Value;
}

public class UISlider : MonoBehaviour, IUIObject
{
	private EZValueChangedDelegate m_Changed;

	public float Value;

	public void AddValueChangedDelegate(EZValueChangedDelegate _Delegate) { m_Changed += _Delegate; }

	// The user drags the slider to _fValue.
	public void Slide(float _fValue)
	{
		Value = Mathf.Clamp01(_fValue);
		if (m_Changed != null) m_Changed(this);
	}
}

public class UIButton : MonoBehaviour, IUIObject
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	// This game's buttons of the level selector: a click calls SpawnTo(indexToLoad) on the gameManager object.
	public bool loadLevel;
	public int indexToLoad;
	public GameObject gameManager;

	public void Click()
	{
		if (loadLevel && gameManager != null)
			foreach (MonoBehaviour pScript in gameManager.GetComponents<MonoBehaviour>())
				Invoke(pScript, "SpawnTo", indexToLoad);
		if (scriptWithMethodToInvoke != null && methodToInvoke != "")
			Invoke(scriptWithMethodToInvoke, methodToInvoke);
	}

	static void Invoke(MonoBehaviour _Script, string _Method, params object[] _Args)
	{
		MethodInfo pMethod = _Script.GetType().GetMethod(_Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (pMethod != null) pMethod.Invoke(_Script, BindingFlags.DoNotWrapExceptions, null, _Args, null);
	}
}

public class UIStateToggleBtn : UIButton
{
	public int StateNum { get; private set; }

	public void SetState(int _iState) { StateNum = _iState; }
}
