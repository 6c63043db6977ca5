/*
 * Keeps a static handle to the defeat label and, when the kid is caught, fills it with a random
 * scolding plus the restart hint.
 */
using Godot;

public class CaughtLabel : Label
{
    public static CaughtLabel Instance;
    public static string[] DefeatSentences = new string[]  {
        "Santa's not coming this year!",
        "Stop your shenanigans!",
        "Sometimes, I hate you.",
        "You've been a bad baaad boy!",
        "You're really your dad's son...",
        "This is exhausting.",
        "You're not even fast, little boy...",
        "You think you're funny?",
        "Caught you, naughty boy!"};

    public override void _Ready()
    {
        Instance = this;
    }

    public void ChangeDefeatSentence()
    {
        // With nine sentences, Next(0, 9) yields an index from 0 to 8.
        int nChosen = Global.RNG.Next(0, DefeatSentences.Length);
        Text = DefeatSentences[nChosen]+"\nPress Space to restart.";
    }

}
