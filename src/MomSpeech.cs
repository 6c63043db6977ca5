/*
 * Shows the mom's speech line, starting with a random shopping question, and clears it once
 * DurationSpeech timer ticks have passed since it was last set. Callers set Text and stamp
 * LastTimeSpeech with the current tick, which restarts that countdown.
 */
using Godot;

//Script for the labels that show the next objective of the mother
public class MomSpeech : Label
{
    public static MomSpeech Instance;
    /// <summary>
    /// Measured in GlobalTimer ticks, not seconds.
    /// </summary>
    public static long DurationSpeech = 40L;
    public long LastTimeSpeech = 0;
    /// <summary>
    /// Set by TestMom the first time it switches to chase speed, so its chase line is shown only
    /// once.
    /// </summary>
    public bool GivenChaseText = false;

    public static string[] ShoppingList = new string[]
    {
        "toilet paper",
        "bread",
        "tomatoes",
        "steak",
        "toothbrushes",
        "milk",
        "butter"
    };

    /// <summary>
    /// Parallel to ShoppingList by index, so both arrays must keep the same order and length; true
    /// selects "are" instead of "is".
    /// </summary>
    public static bool[] ShoppingListIsPlural = new bool[]
    {
        false,
        false,
        true,
        false,
        true,
        false,
        false
    };


    public static string[] SentenceDistract = new string[]
    {
        "Oh, hi! You look tired.\nOh thank youuuu...",
        "Hello! Sorry, I have to go, NOW.",
        "He took something from me, but he's not my son.",
        "Long time no see!\n Mmmh yes, see you soon!",
    };

    public override void _Ready()
    {
        Instance = this;
        SetRandomSpeech();
    }


    public override void _Process(float delta)
    {
        if (GlobalTimer.Instance.NTicks - LastTimeSpeech >= DurationSpeech)
        {
            GD.Print(Instance.Text);
            Instance.Text = "";
            // Restamping makes this check fire again every 40 ticks, clearing the label each time
            // even when it is already empty.
            LastTimeSpeech = GlobalTimer.Instance.NTicks;
        }
    }

    public void SetRandomSpeech()
    {
        int nChosen = Global.RNG.Next(0, ShoppingList.Length);

        // For example, index 2, tomatoes, gives "Where are the tomatoes?".
        if (ShoppingListIsPlural[nChosen])
        {
            Instance.Text = $"Where are the {ShoppingList[nChosen]}?";
        }
        else
        {
            Instance.Text = $"Where is the {ShoppingList[nChosen]}?";

        }
        Instance.LastTimeSpeech = GlobalTimer.Instance.NTicks;
    }

    public void SetRandomSpeechDistract()
    {
        int nChosen = Global.RNG.Next(0, SentenceDistract.Length);

        if (ShoppingListIsPlural[nChosen])
        {
            Instance.Text = SentenceDistract[nChosen];
        }
        else
        {
            Instance.Text = SentenceDistract[nChosen];
        }
        Instance.LastTimeSpeech = GlobalTimer.Instance.NTicks;
    }
}
