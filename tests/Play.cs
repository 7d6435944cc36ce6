// Test helper: starts the game as the host does, in a fresh save folder, and drives it with the
// host's own commands.
using System.IO;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
    public readonly string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    public Content content;

    /// <param name="saved">Prepares the save before the start, as an earlier session would have left it.</param>
    public Play(string scene = Scenes.Preload, Action<PlayerState> saved = null)
    {
        if (saved != null)
        {
            Directory.CreateDirectory(dir);
            Application.persistentDataPath = dir;
            var state = new PlayerState { hearts = 500, stamina = 125 };
            state.Remap();
            saved(state);
            FileSerializer.SerializeToFile("save.sav", state);
        }
        content = Game.Start(dir, scene);
    }

    /// <summary>Starts again on the same save folder, as the player's next session.</summary>
    public void Restart(string scene = Scenes.Preload) => content = Game.Start(dir, scene);

    /// <summary>A save whose tutorial (the main room) is completed.</summary>
    public static void Tutored(PlayerState state) => state.Room("room_mc").completed = true;

    public static T Get<T>(int index = 0) => Engine.Live<T>().ElementAt(index);
    public static int Count<T>() => Engine.Live<T>().Count();

    public void Do(params string[] commands)
    {
        foreach (var command in commands) Commands.Run(command);
    }

    public void Wait(float seconds) => Engine.Run(seconds);

    /// <summary>Runs frames until the condition holds, failing after the given simulated time.</summary>
    public void WaitFor(Func<bool> condition, float seconds = 30f)
    {
        for (float t = 0; !condition(); t += Engine.Step)
        {
            Assert.True(t < seconds, "timed out");
            Engine.Frame();
        }
    }

    /// <summary>From the main menu, enters the room of the Nth entry.</summary>
    public void EnterRoom(int entry)
    {
        Wait(1.5f);
        Do($"call UIRoomEntry#{entry} FunctionEnter");
        Wait(1.5f);
    }

    /// <summary>Confirms dialogue lines until the dialogue has closed; returns the lines shown.</summary>
    public System.Collections.Generic.List<string> ReadDialogue(int choice = 0)
    {
        var lines = new System.Collections.Generic.List<string>();
        for (int i = 0; i < 40 && Count<UIDialogue>() > 0; i++)
        {
            var line = Get<UIDialogue>().textDialogue.text;
            if (lines.Count > 0 && line.StartsWith(lines[^1])) lines[^1] = line;
            else if (line != "") lines.Add(line);
            if (Count<UIDialogueChoiceEntry>() > 0) Do($"call UIDialogueChoiceEntry#{choice} ActionSelect");
            else Do("call UIDialogue FunctionConfirmNext");
            Wait(1f);
        }
        Assert.Equal(0, Count<UIDialogue>());
        return lines;
    }

    public void Dispose()
    {
        Directory.Delete(dir, true);
        Assert.Empty(Engine.Errors);
    }
}
