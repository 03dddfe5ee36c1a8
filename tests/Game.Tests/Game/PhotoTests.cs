// Photos of the house, stickers, the album and the viewer, from the start.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Game;

/// <summary>
/// This shares the "net" collection, so photo files are not written while another test of that
/// collection runs.
/// </summary>
[Collection("net")]
public class PhotoTests
{
    [Fact]
    public void ATakenPhotoIsWrittenWithItsThumbnailAndTheIndexMovesOn()
    {
        using var play = Play.Home();
        TakePhoto(play);

        // The first photo and its thumbnail are both numbered 0, under the test's data folder.
        Assert.True(File.Exists(Path.Combine(play.Folder, "Photos/0.png")));
        Assert.True(File.Exists(Path.Combine(play.Folder, "Thumbnails/0.png")));
        // PhotoIndex holds the number the next photo will get, so it is 1 after photo 0.
        Assert.Equal(1, PhotoUtils.PhotoIndex);
        Assert.NotNull(Play.Find<PhotoPanel>());
    }

    [Fact]
    public void StickersAddedAndUndoneThenDoneWriteTheEditedPhotoAsANewOne()
    {
        using var play = Play.Home();
        TakePhoto(play);
        play.Tap("PhotoPanel.OnEdit");
        play.Tap("StickerCell.OnCreateSticker");
        play.Tap("StickerCell.OnCreateSticker");
        Assert.Equal(2, Play.Find<EditPhotoPanel>().UsedStickers.Count);
        // One undo removes only the last sticker, which leaves one sticker and its one undoable
        // event.
        play.Tap("UndoManager.Undo");
        Assert.Single(Play.Find<EditPhotoPanel>().UsedStickers);
        Assert.Single(Play.Find<EditPhotoPanel>().UndoManager.undoableEvents);
        play.Tap("EditPhotoPanel.OnDone");

        // The edited photo is saved under the next number, 1, so PhotoIndex moves on to 2.
        Assert.True(File.Exists(Path.Combine(play.Folder, "Photos/1.png")));
        Assert.True(File.Exists(Path.Combine(play.Folder, "Thumbnails/1.png")));
        Assert.Equal(2, PhotoUtils.PhotoIndex);
        Assert.Null(Play.Find<EditPhotoPanel>());
    }

    [Fact]
    public void RandomisePutsAStickerOfEachTypeOnThePhotoThatUndoRemovesAndDonePaints()
    {
        using var play = Play.Home();
        TakePhoto(play);
        play.Tap("PhotoPanel.OnEdit");
        var edit = Play.Find<EditPhotoPanel>();
        play.Tap("EditPhotoPanel.OnRandomise");
        // Randomise places exactly one sticker for each distinct sticker type, in the order the
        // types first appear.
        Assert.Equal(edit.Stickers.Select(s => s.Type).Distinct(), edit.UsedStickers.Select(s => s.Sticker.Type));
        // A single undo clears every randomised sticker, so the whole randomise counts as one
        // undoable event.
        play.Tap("UndoManager.Undo");
        Assert.Empty(edit.UsedStickers);
        Assert.Empty(edit.UndoManager.undoableEvents);
        play.Tap("EditPhotoPanel.OnRandomise");
        play.Tap("EditPhotoPanel.OnDone");
        Assert.True(File.Exists(Path.Combine(play.Folder, "Photos/1.png")));
        Assert.Null(Play.Find<EditPhotoPanel>());
    }

    [Fact]
    public void TheAlbumListsThePhotosAndTheViewerPagesThroughThemBothWays()
    {
        using var play = Play.Home();
        TakePhoto(play);
        play.Tap("PhotoPanel.OnShare");
        TakePhoto(play);
        play.Tap("PhotoPanel.OnShare");
        play.Tap("HUDPanel.ShowCatCollectionPanel");
        play.Tap("MyStuffPanel.OnPhotosSelected");
        play.Wait(1);
        // Two photos, 0 and 1, give two album cells.
        Assert.Equal(2, Object.FindObjectsOfType<PhotoAlbumCell>().Length);

        play.Tap("PhotoAlbumCell.OnSelection");
        Assert.True(play.Logged("Load photo: " + play.Folder + "/Photos/0.png"));
        // The most recently added swipe recognizer is the one expected to belong to the viewer
        // that was just opened.
        var swipe = TouchKit.Recognizers.OfType<TKSwipeRecognizer>().Last();
        // Swiping from x=100 to x=0 pages forward, from photo 0 to photo 1.
        swipe.Swipe(new Vector2(100, 0), new Vector2(0, 0));
        play.Wait(0.1f);
        Assert.True(play.Logged("Photos/1.png"));
        swipe.Swipe(new Vector2(0, 0), new Vector2(100, 0));
        swipe.Swipe(new Vector2(0, 0), new Vector2(100, 0));
        play.Wait(0.1f);
        // The count runs over the whole log, so it includes the forward swipe's line about photo
        // 1.
        Assert.Equal(2, play.Log.Count(l => l.Contains("Photos/1.png")));
    }

    static void TakePhoto(Play play)
    {
        play.Tap("HUDPanel.ShowPhotoPanel");
        // No frames are waited for between the two taps.
        play.Tap("TakePhotoPanel.OnTakePhoto");
    }
}
