using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text에 숫자출력을 위한 컴포넌트이다.
/// </summary>
[RequireComponent (typeof(Text))]
public class EvledorNumberText : MonoBehaviour 
{
	/// <summary>
	/// formatText를 설정할 경우 숫자를 올바르게 표시하도록 해주는 곳테서
	/// ex) 남은 시간-1:05 일 경우 :를 붙이는 경우
	/// </summary>
	public string formatText;

	// 숫자에 ,를 찍는 역할을 한다.(예: 1000-> 1,000)
	[SerializeField]
	private bool useComma;

	//입력된 숫자.
	private int number_;
	public int Number { 
		get { return number_; } 
		set { SetNumber( value, false ); }
	}

	//Text Componet.
	private Text text_;
	private bool awaken_;
	private Tween tween_;

	//초기화한다.
	private void Awake ()
	{
		EnsureAwake ();
	}
	
	private void OnDestroy ()
	{
		// Stops a running count so its callback does not write to a destroyed Text.
		tween_.KillIfExists ();
	}
	
	//Text Componet의 초기화를 확실히 한다.
	private void EnsureAwake()
	{
		if (awaken_) {
			return;
		}

		awaken_ = true;

		text_ = GetComponent<Text> ();

		// Starting at -1 makes the next SetNumber(0) differ and print "0" at once.
		number_ = -1;
		SetNumber (0, false);
	}

	private void _SetText(int number)
	{
		string strNumber = StringUtil.NumberAsString (number, useComma);

		if (formatText != null && formatText.Length > 0) {
			strNumber = string.Format (formatText, strNumber);
		}

		this.text_.text = strNumber;
	}

	/// <summary>
	/// 처리하려는 숫자를 Text에 출력하기 위한 함수.
	/// </summary>
	public void SetNumber(int number, bool useTween = true)
	{
		EnsureAwake ();

		var prevNumber = this.number_;

		// Repeating the current number does nothing and leaves any running count going.
		if (prevNumber == number) {
			return;
		}

		this.number_ = number;

		// A new value stops the old count, whose OnKill clears tween_.
		tween_.KillIfExists ();

		if (!useTween) {
			_SetText (number);
			return;
		}

		this.tween_ = TweenEx.CountNumber (x =>
			{
				_SetText(x);
			}, prevNumber, number, 100f, 0.1f, 2f).OnKill(() =>
			{
				this.tween_ = null;			
			});
	}
}
