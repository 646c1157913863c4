/*
 * Adds a serializable onKeyboardDone event to InputField, invoked in Update on every frame in
 * which the field's touch-screen keyboard reports done without being cancelled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CustomInputField : InputField
{
	[System.Serializable]
	public class KeyboardDoneEvent : UnityEvent {}

	[SerializeField]
	private KeyboardDoneEvent m_keyboardDone = new KeyboardDoneEvent();

	public KeyboardDoneEvent onKeyboardDone
	{
		get { return m_keyboardDone; }
		set { m_keyboardDone = value; }
	}

	void Update()
	{
		if(m_Keyboard != null)
		{
			if(m_Keyboard.done == true && m_Keyboard.wasCanceled == false)
			{
				m_keyboardDone.Invoke();
			}
		}
	}
}
