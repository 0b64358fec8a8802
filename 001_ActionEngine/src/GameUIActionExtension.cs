/*
 * Registers UI actions, several under both a plain name and a dotted "Type.Method" name that share
 * one handler. Most handlers read their arguments while the sequence is built and append a
 * callback on a singleton. The letterbox open and close steps instead append a whole sub-sequence,
 * and the tutorial blackboard steps add a wait, so following steps are delayed by the transition's
 * duration. Skip callbacks are looked up by name through GetFromSrc.
 */
using UnityEngine;
using DG.Tweening;
using TinyJSON;

public static class GameUIActionExtension
{
    public static void Register()
    {
		ActionConverter.RegisterExtensionFunc("ShowLetterBox", ShowLetterBox);
		ActionConverter.RegisterExtensionFunc("HideLetterBox", HideLetterBox);
		ActionConverter.RegisterExtensionFunc("ShowStatusGroup", ShowStatusGroup);
		ActionConverter.RegisterExtensionFunc("HideStatusGroup", HideStatusGroup);
        ActionConverter.RegisterExtensionFunc("ShowCharacterControlDisplay", ShowCharacterControlDisplay);
		ActionConverter.RegisterExtensionFunc("HideCharacterControlDisplay", HideCharacterControlDisplay);

		// Same handlers as the plain names above, so either spelling in the JSON behaves the same.
		ActionConverter.RegisterExtensionFunc("LetterBox.Show", ShowLetterBox);
		ActionConverter.RegisterExtensionFunc("LetterBox.Hide", HideLetterBox);
		ActionConverter.RegisterExtensionFunc("LetterBox.Close", CloseLetterBox);
		ActionConverter.RegisterExtensionFunc("LetterBox.Open", OpenLetterBox);
		ActionConverter.RegisterExtensionFunc("LetterBox.MakeSkippable", MakeSkippable);

		ActionConverter.RegisterExtensionFunc("BossWarning.Show", BossWarning_Show);
		ActionConverter.RegisterExtensionFunc("BossWarning.Hide", BossWarning_Hide);
		ActionConverter.RegisterExtensionFunc("BossWarning.ShowTopText", BossWarning_ShowTopText);
		ActionConverter.RegisterExtensionFunc("BossWarning.HideTopText", BossWarning_HideTopText);
		ActionConverter.RegisterExtensionFunc("BossWarning.ShowDescText", BossWarning_ShowDescText);
		ActionConverter.RegisterExtensionFunc("BossWarning.HideDescText", BossWarning_HideDescText);
		ActionConverter.RegisterExtensionFunc("BossWarning.ShowBar", BossWarning_ShowBar);
		ActionConverter.RegisterExtensionFunc("BossWarning.HideBar", BossWarning_HideBar);

		ActionConverter.RegisterExtensionFunc("StatusGroup.Show", ShowStatusGroup);
		ActionConverter.RegisterExtensionFunc("StatusGroup.Hide", HideStatusGroup);

		ActionConverter.RegisterExtensionFunc("CharacterControlDisplay.Show", ShowCharacterControlDisplay);
		ActionConverter.RegisterExtensionFunc("CharacterControlDisplay.Hide", HideCharacterControlDisplay);

		ActionConverter.RegisterExtensionFunc("InGameDescText.Show", InGameDescText_Show);
		ActionConverter.RegisterExtensionFunc("InGameDescText.Hide", InGameDescText_Hide);

		ActionConverter.RegisterExtensionFunc("TutorialBlackBoard.Show", ShowTutorialBlackBoard);
		ActionConverter.RegisterExtensionFunc("TutorialBlackBoard.Hide", HideTutorialBlackBoard);
    }

    private static void ShowLetterBox(Sequence seq, ActionProps props, object obj)
	{
		MultiOrderedDictionary odict = (MultiOrderedDictionary)obj;
		// Defaults: skippable, no skip delay, and no skip callback when "sfn" is absent.
		bool can_skip = props.GetBool(props.GetProperty(odict, "skp", true));
		float skip_delay = props.GetFloat(props.GetProperty(odict, "sdl", 0f));
		// "sfn" names an entry that GetFromSrc resolves with a null fallback. The result is cast
		// to System.Action, so a matching entry must be an Action, such as a lambda passed to
		// ActionObject.Set.
		System.Action on_skip = (System.Action)props.GetFromSrc(props.GetString(props.GetProperty(odict, "sfn", null)), null);

		seq.AppendCallback(() => {
			Letterbox.Instance.Show(can_skip, on_skip, skip_delay);
		});
	}

	private static void HideLetterBox(Sequence seq, ActionProps props, object obj)
	{
		MultiOrderedDictionary odict = (MultiOrderedDictionary)obj;
		
		seq.AppendCallback(() => {
			Letterbox.Instance.Hide();
		});
	}

	private static void CloseLetterBox(Sequence seq, ActionProps props, object obj)
	{
		MultiOrderedDictionary odict = (MultiOrderedDictionary)obj;
		float duration = props.GetFloat(props.GetProperty(odict, "dur", 0.3f));
		
		// Appending the built sequence, rather than a callback, makes later steps wait for the
		// close. With the default, that wait is 0.3 seconds.
		seq.Append(Letterbox.Instance.MakeCloseSequence(DOTween.Sequence(), duration));
	}
	
	private static void OpenLetterBox(Sequence seq, ActionProps props, object obj)
	{
		MultiOrderedDictionary odict = (MultiOrderedDictionary)obj;
		float duration = props.GetFloat(props.GetProperty(odict, "dur", 0.3f));
		
		seq.Append(Letterbox.Instance.MakeOpenSequence(DOTween.Sequence(), duration));
	}
	
	/// <summary>
	/// Accepts either a dictionary with "val", defaulting to true, or a bare bool cast directly.
	/// </summary>
	private static void MakeSkippable(Sequence seq, ActionProps props, object obj)
	{
		bool val = true;
		if (obj is MultiOrderedDictionary)
		{
			MultiOrderedDictionary odict = (MultiOrderedDictionary)obj;
			val = props.GetBool(props.GetProperty(odict, "val", true));
		}
		else
			val = (bool)obj;
		
		seq.AppendCallback(() => {
			Letterbox.Instance.CanSkip = val;
		});
	}

	private static void BossWarning_Show(Sequence seq, ActionProps props, object obj)
	{
		MultiOrderedDictionary odict = (MultiOrderedDictionary)obj;
		bool can_skip = props.GetBool(props.GetProperty(odict, "skp", true));
		// Same skip options as ShowLetterBox, without a skip delay.
		System.Action on_skip = (System.Action)props.GetFromSrc(props.GetString(props.GetProperty(odict, "sfn", null)), null);
		
		seq.AppendCallback(() => {
			BossWarning.Instance.Show(can_skip, on_skip);
		});
	}
	
	private static void BossWarning_Hide(Sequence seq, ActionProps props, object obj)
	{
		MultiOrderedDictionary odict = (MultiOrderedDictionary)obj;
		
		seq.AppendCallback(() => {
			BossWarning.Instance.Hide();
		});
	}
	
	private static void BossWarning_ShowTopText(Sequence seq, ActionProps props, object obj)
	{
		MultiOrderedDictionary odict = (MultiOrderedDictionary)obj;
		// A missing "txt" shows an empty string.
		string text = props.GetString(props.GetProperty(odict, "txt", string.Empty));
		
		seq.AppendCallback(() => {
			BossWarning.Instance.ShowTopText(text);
		});
	}
	
	private static void BossWarning_HideTopText(Sequence seq, ActionProps props, object obj)
	{
		seq.AppendCallback(() => {
			BossWarning.Instance.HideTopText();
		});
	}
	
	private static void BossWarning_ShowDescText(Sequence seq, ActionProps props, object obj)
	{
		MultiOrderedDictionary odict = (MultiOrderedDictionary)obj;
		
		seq.AppendCallback(() => {
			BossWarning.Instance.ShowDescText();
		});
	}
	
	private static void BossWarning_HideDescText(Sequence seq, ActionProps props, object obj)
	{
		seq.AppendCallback(() => {
			BossWarning.Instance.HideDescText();
		});
	}

	private static void BossWarning_ShowBar(Sequence seq, ActionProps props, object obj)
	{
		seq.AppendCallback(() => {
			BossWarning.Instance.ShowBar();
		});
	}
	
	private static void BossWarning_HideBar(Sequence seq, ActionProps props, object obj)
	{
		seq.AppendCallback(() => {
			BossWarning.Instance.HideBar();
		});
	}
	
	private static void ShowStatusGroup(Sequence seq, ActionProps props, object obj)
	{
		seq.AppendCallback(() => {
			StatusGroup.Instance.Show(true);
		});
	}
	
	private static void HideStatusGroup(Sequence seq, ActionProps props, object obj)
	{
		seq.AppendCallback(() => {
			StatusGroup.Instance.Hide(true);
		});
	}

    private static void ShowCharacterControlDisplay(Sequence seq, ActionProps props, object obj)
    {
        seq.AppendCallback(() => {
            CharacterControlDisplay.Instance.Show(true);
        });
    }

    private static void HideCharacterControlDisplay(Sequence seq, ActionProps props, object obj)
    {
        seq.AppendCallback(() => {
            CharacterControlDisplay.Instance.Hide(true);
        });
    }

	private static void InGameDescText_Show(Sequence seq, ActionProps props, object obj)
	{
		MultiOrderedDictionary odict = (MultiOrderedDictionary)obj;
		// The ids are stored at build time and turned into text through Locale.Text only when the
		// callback runs.
		string titleId = props.GetString(props.GetProperty(odict, "title_id", ""));
		string bodyId = props.GetString(props.GetProperty(odict, "body_id", ""));
		
		seq.AppendCallback(() => {
			InGameDescText.Instance.Show(Locale.Text(titleId), Locale.Text(bodyId));
		});
	}
	
	private static void InGameDescText_Hide(Sequence seq, ActionProps props, object obj)
	{
		seq.AppendCallback(() => {
			InGameDescText.Instance.Hide();
		});
	}
	
	private static void ShowTutorialBlackBoard(Sequence seq, ActionProps props, object obj)
	{
		MultiOrderedDictionary odict = (MultiOrderedDictionary)obj;
		// Defaults: a 1 second fade to alpha 0.9.
		float duration = props.GetFloat(props.GetProperty(odict, "dur", 1f));
		float alpha = props.GetFloat(props.GetProperty(odict, "alp", 0.9f));
		
		seq.AppendCallback(() => {
			TutorialBlackBoard.Instance.Show(duration, alpha);
		});
		// The callback returns at once, so the interval holds the sequence for the fade's duration
		// before the next step starts.
		seq.AppendInterval(duration);
	}

	private static void HideTutorialBlackBoard(Sequence seq, ActionProps props, object obj)
	{
		MultiOrderedDictionary odict = (MultiOrderedDictionary)obj;
		float duration = props.GetFloat(props.GetProperty(odict, "dur", 1f));
		
		seq.AppendCallback(() => {
			TutorialBlackBoard.Instance.Hide(duration);
		});
		// Same wait as Show, so steps after Hide begin once the fade has run its duration.
		seq.AppendInterval(duration);
	}
}
