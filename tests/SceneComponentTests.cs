/*
 * Checks that ModelData's GetAllData refills the model's four asset lists from the loaded content.
 * A second test checks that UICameraScaler changes the camera's orthographic size as the screen
 * shape changes, and that Enabler switches its targets on.
 */
using System.Collections.Generic;

public class SceneComponentTests
{
    [Fact]
    public void CollectingAllDataFillsTheFourListsWithEveryLoadedAsset()
    {
        using var play = new Play(Scenes.Mainmenu, Play.Tutored);
        var data = Model.Data;
        (data.rooms, data.furnitures, data.characters, data.collectibles) = (new List<RoomData>(), null, null, null);
        play.Do("call ModelData GetAllData");
        Assert.Equal(play.content.rooms, data.rooms);
        Assert.Equal(play.content.furnitures, data.furnitures);
        // The characters come back as exactly three, in the order mc, anna, bea.
        Assert.Equal(new[] { play.content.mc, play.content.anna, play.content.bea }, data.characters);
        Assert.Equal(play.content.collectibles, data.collectibles);
    }

    [Fact]
    public void TheCameraFitsTheScreenToTheReferenceAspect_EnablerTurnsItsTargetsOn()
    {
        using var play = new Play(Scenes.Mainmenu, Play.Tutored);
        play.Wait(0.1f);
        var scaler = Play.Get<UICameraScaler>();
        Assert.Equal(8f, scaler.targetCamera.orthographicSize);
        (Screen.width, Screen.height) = (1080, 2400);
        play.Wait(0.1f);
        // A portrait 1080x2400 screen raises the size from 8 to 10, compared to three decimal
        // places. Returning to 1920x1080 gives 8 again.
        Assert.Equal(10f, scaler.targetCamera.orthographicSize, 3);
        (Screen.width, Screen.height) = (1920, 1080);
        play.Wait(0.1f);
        Assert.Equal(8f, scaler.targetCamera.orthographicSize);
        foreach (var target in Play.Get<Enabler>().targets) Assert.True(target.activeSelf);
    }
}
