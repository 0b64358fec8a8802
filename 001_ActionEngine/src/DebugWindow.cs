/*
 * In-game cheat console: F4 toggles a text field and Escape closes it. A submitted line is split
 * into a lowercased command name and an optional argument and invoked by reflection on a public
 * static method, first of CommonDebugFunctions and then of the class named by debugFuncClass.
 * While input is being recorded, each submitted line is also recorded as a virtual input, and
 * during playback the recorded cheat string is resubmitted from Update, so console commands replay
 * with automated tests. The component disables itself when showCheatButton is off.
 */
using System.Collections;
using System.Collections.Generic;
using Reflection = System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public sealed class DebugWindow : MonoBehaviour
{
    [SerializeField]
    private GameObject pivot;
    [SerializeField]
    private InputField inputField;
    [SerializeField]
    private string debugFuncClass;

    /// <summary>
    /// Resolved once in Awake; null when debugFuncClass is empty or names no type in this assembly,
    /// and then Execute returns Fail for it.
    /// </summary>
    private System.Type funcClassType_;

    private enum ExecuteResult
    {
        OK,
        Fail,
        Help,
    }

    /// <summary>
    /// Group 1 is the first run of non-whitespace and group 2 the rest after any whitespace:
    /// "ConsumeStep -2" gives "ConsumeStep" and "-2", while a lone word leaves group 2 empty.
    /// </summary>
    static readonly Regex commandRegEx_ = new Regex(@"^([^\s]+)\s*(.*)?");

    public static DebugWindow Instance { get; private set; }

    /// <summary>
    /// False when no instance exists, as when Awake disabled the object before assigning Instance.
    /// </summary>
    public static bool IsActive
    {
        get
        {
            if (Instance == null)
                return false;
            return Instance.pivot.activeSelf;
        }
    }

    void Awake()
    {
        if (!GameConfig.Default.showCheatButton)
        {
            gameObject.SetActive(false);
            return;
        }

        Instance = this;
        pivot.SetActive(false);

        SetupClassType();
        SetupInput();
    }

    void SetupClassType()
    {
        if (debugFuncClass != string.Empty)
        {
            funcClassType_ = Reflection.Assembly.GetExecutingAssembly().GetType(debugFuncClass);
        }
    }

    void SetupInput()
    {
        inputField.onEndEdit.AddListener(OnSubmit);
    }

    /// <summary>
    /// onEndEdit also fires when the field loses focus, so non-empty text runs then as well. The
    /// line is recorded before it is executed, which keeps the recorded order.
    /// </summary>
    void OnSubmit(string value)
    {
        if (value.Length <= 0)
            return;

        if (InputInterface.isRecordingInput)
        {
            InputInterface.RecordInput(new VirtualInput().InputCheat(value));
        }

        ParseAndExecute(value);
        CloseInput();
    }

    /// <summary>
    /// Runs only during playback without recording. The pending cheat string is submitted once and
    /// then cleared, and because recording is off OnSubmit does not record it again.
    /// </summary>
    void _UpdateForVirtualInput()
    {
        if (InputInterface.isPlayingInput == false
            || InputInterface.isRecordingInput == true)
            return;

        if (InputInterface.cheatString != string.Empty)
        {
            CloseInput();
            OnSubmit(InputInterface.cheatString);
            InputInterface.ClearCheatString();
        }
    }

    void Update()
    {
        if (!GameConfig.Default.showCheatButton)
            return;

        _UpdateForVirtualInput();

        //핫 키.
        if (EvledorInput.GetKeyDown(KeyCode.F4))
            ToggleInput();

        if (EvledorInput.GetKeyDown(KeyCode.Escape))
            CloseInput();
    }

    public void ToggleInput()
    {
        if (IsActive)
            CloseInput();
        else
            OpenInput();
    }

    public void OpenInput()
    {
        if (IsActive)
            return;

        pivot.SetActive(true);
        inputField.text = string.Empty;
        inputField.ActivateInputField();
    }

    public void CloseInput()
    {
        if (!IsActive)
            return;

        inputField.text = string.Empty;
        inputField.DeactivateInputField();
        pivot.SetActive(false);
    }

    private void ParseAndExecute(string value)
    {
        var match = commandRegEx_.Match(value);
        if (!match.Success)
            return;

        var funcName = match.Groups[1].Value.ToLowerInvariant();
        var funcArg = string.Empty;
        if (match.Groups.Count > 2)
            funcArg = match.Groups[2].Value;

        // Only an OK result stops here; Fail and also Help fall through to the game class, so
        // "help" lists the commands of both classes.
        if (Execute(typeof(CommonDebugFunctions), funcName, funcArg)
            == ExecuteResult.OK)
        {
            Toast.instance.Enqueue("Executed", value);
            return;
        }

        var result = Execute(funcClassType_, funcName, funcArg);
        switch (result)
        {
            case ExecuteResult.Fail:
                Toast.instance.Enqueue("Can't find a func", value);
                break;
            case ExecuteResult.OK:
                Toast.instance.Enqueue("Executed", value);
                break;
        }
    }

    /// <summary>
    /// Takes the first public static method whose lowercased name equals funcName and whose
    /// parameter presence matches whether an argument was given, so "case" picks Case() and "case
    /// 2" picks Case(int). Only the first parameter is filled, converted for string, int, float or
    /// bool; other types get null. A conversion error shows a popup and yields Fail, while an
    /// exception from the invoked method shows a popup but still counts as OK.
    /// </summary>
    private ExecuteResult Execute(System.Type classType, string funcName, string funcArg)
    {
        if (classType == null)
            return ExecuteResult.Fail;

        var aliasFunc = classType.GetMethod("_Alias", Reflection.BindingFlags.Static | Reflection.BindingFlags.Public);
        if (aliasFunc != null)
        {
            funcName = (string)aliasFunc.Invoke(null, new object[] { funcName });
        }

        if (funcName == "?" || funcName == "help")
        {
            ShowHelp(classType);
            return ExecuteResult.Help;
        }

        var funcArgNotEmpty = funcArg.Length > 0;

        Reflection.MethodInfo targetMethod = null;
        object[] inputParams = new object[0];

        var methods = classType.GetMethods(Reflection.BindingFlags.Static | Reflection.BindingFlags.Public);
        foreach (var method in methods)
        {
            if (method.Name.ToLowerInvariant() != funcName)
                continue;

            var methodParams = method.GetParameters();
            var methodNeedsParam = methodParams.Length > 0;
            if (funcArgNotEmpty != methodNeedsParam)
                continue;

            if (methodNeedsParam == false)
            {
                targetMethod = method;
                break;
            }

            try
            {
                var methodParam = methodParams[0];
                object methodParamValue = null;
                var methodParamType = methodParam.ParameterType;
                if (methodParamType == typeof(string))
                    methodParamValue = funcArg;
                if (methodParamType == typeof(int))
                    methodParamValue = int.Parse(funcArg);
                if (methodParamType == typeof(float))
                    methodParamValue = float.Parse(funcArg);
                if (methodParamType == typeof(bool))
                    methodParamValue = funcArg.ToLowerInvariant() == "true" ? true : false;

                targetMethod = method;
                inputParams = new object[] { methodParamValue };
            }
            catch (System.Exception exception)
            {
                Popup<MessagePopup, MessagePopupProp>.Create()
                    .SetMessage(exception.Message)
                    .Open();
            }

            break;
        }

        if (targetMethod == null)
            return ExecuteResult.Fail;

        try
        {
            targetMethod.Invoke(null, inputParams);
        }
        catch(System.Exception exception)
        {
            Popup<MessagePopup, MessagePopupProp>.Create()
                .SetMessage(exception.Message)
                .Open();
        }

        return ExecuteResult.OK;
    }

    /// <summary>
    /// Lists public static methods not starting with "_", each with its first parameter name in
    /// brackets, such as "Test [no]". Names are joined with ", " and a chunk is closed once it
    /// reaches 200 characters, so a long list becomes several popups.
    /// </summary>
    private void ShowHelp(System.Type classType)
    {
        var methods = classType.GetMethods
            (Reflection.BindingFlags.Static | Reflection.BindingFlags.Public);

        var messages = new List<string>();
        var messageBuilder = new StringBuilder();

        for (var methodIndex = 0; methodIndex < methods.Length; ++methodIndex)
        {
            var method = methods[methodIndex];
            if (method.Name.StartsWith("_"))
                continue;

            messageBuilder.Append(method.Name);
            var methodParams = method.GetParameters();
            if (methodParams.Length > 0)
            {
                var methodParam = methodParams[0];
                messageBuilder.Append(" [");
                messageBuilder.Append(methodParam.Name);
                messageBuilder.Append(']');
            }

            var isTooLong = (messageBuilder.Length >= 200);
            if (isTooLong)
            {
                messages.Add(messageBuilder.ToString());
                messageBuilder.Length = 0;
            }
            else if (methodIndex != methods.Length - 1)
            {
                messageBuilder.Append(", ");
            }
        }

        if (messageBuilder.Length > 0)
            messages.Add(messageBuilder.ToString());

        StartCoroutine(ShowMessages(messages));
    }

    /// <summary>
    /// OpenAndWait makes each popup wait until the previous one has finished.
    /// </summary>
    private IEnumerator ShowMessages(List<string> messages)
    {
        for (int i = 0; i < messages.Count; ++i)
        {
            var msg = messages[i];
            yield return Popup<MessagePopup, MessagePopupProp>.Create()
                .SetMessage(msg)
                .SetLeftAlign(true)
                .OpenAndWait();
        }
    }
}
