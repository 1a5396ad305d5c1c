// Stand-ins for the studio framework's handler interfaces and MonoBehaviour bases.
using UnityEngine;

public interface IHandlerBase
{
	void DoDataExchange();
}

public interface IGameScene : IHandlerBase
{
	void OnEnterScene(object param);
	void OnLeaveScene();
}

public interface IPopupWnd : IHandlerBase
{
	void OnEnterPopup(object param);
	void OnLeavePopup();
}

public interface IUIOverlay : IHandlerBase
{
	void OnEnterUIOveray(object param);
	void OnLeaveUIOveray();
}

/// <summary>Base of the pooled scripts (BMPool hands them out and takes them back).</summary>
public class BMRecycler : MonoBehaviour
{
}

/// <summary>Instance is the live object of T.</summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	static T instance;
	public static T Instance
	{
		get
		{
			if (instance == null)
				instance = Object.FindObjectOfType<T>();
			return instance;
		}
	}

	protected virtual void Awake()
	{
		instance = this as T;
	}
}
