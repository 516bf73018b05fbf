using System;
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

[Collection("game")]
public class StorageRuleTests
{
    private readonly GameInProcess _game;

    public StorageRuleTests(GameInProcess game)
    {
        _game = game;
    }

    private string FilePath(string name)
    {
        return Path.Combine(_game.DataPath, name + ".dat");
    }

    private static DataTree Tree(int value)
    {
        var tree = new DataTree();
        tree.SetInt32("Value", value);
        return tree;
    }

    [Fact]
    public void SaveKeepsTheLastFileAsOldAndLoadFallsBackToIt()
    {
        Storage.Save(Tree(1), "backup", Storage.DataType.Binary);
        Storage.Save(Tree(2), "backup", Storage.DataType.Binary);
        Assert.False(File.Exists(FilePath("backup_tmp")));
        Assert.True(File.Exists(FilePath("backup_old")));

        // A corrupted main file: the first attempt fails, the second reads the _old copy.
        File.WriteAllBytes(FilePath("backup"), new byte[] { 9, 9 });
        int firstFailed = 0, secondFailed = 0;
        var tree = new DataTree();
        Assert.True(Storage.Load(tree, "backup", Storage.DataType.Binary, e => firstFailed++, e => secondFailed++));
        Assert.Equal(1, tree.GetInt32("Value", 0));
        Assert.Equal(1, firstFailed);
        Assert.Equal(0, secondFailed);

        // A missing main file: the _old copy is read at the first attempt.
        File.Delete(FilePath("backup"));
        Assert.True(Storage.FileExists("backup"));
        tree = new DataTree();
        Assert.True(Storage.Load(tree, "backup", Storage.DataType.Binary, e => firstFailed++, e => secondFailed++));
        Assert.Equal(1, tree.GetInt32("Value", 0));
        Assert.Equal(1, firstFailed);

        // Both corrupted: both attempts fail and the tree keeps what it held.
        File.WriteAllBytes(FilePath("backup"), new byte[] { 9, 9 });
        File.WriteAllBytes(FilePath("backup_old"), new byte[] { 9, 9 });
        tree = Tree(5);
        Assert.False(Storage.Load(tree, "backup", Storage.DataType.Binary, e => firstFailed++, e => secondFailed++));
        Assert.Equal(5, tree.GetInt32("Value", 0));
        Assert.Equal(2, firstFailed);
        Assert.Equal(1, secondFailed);

        // A corrupted main file and no _old copy: the second attempt finds nothing, which counts as loaded.
        File.Delete(FilePath("backup_old"));
        Assert.True(Storage.Load(tree, "backup", Storage.DataType.Binary, e => firstFailed++, e => secondFailed++));
        Assert.Equal(3, firstFailed);
        Assert.Equal(1, secondFailed);

        // No file at all counts as loaded and leaves the tree alone.
        Storage.Delete("backup");
        Assert.False(Storage.FileExists("backup"));
        Assert.True(Storage.Load(tree, "backup", Storage.DataType.Binary));
        Assert.Equal(5, tree.GetInt32("Value", 0));

        // A corrupted XML file is let go after the failed read, so it can be read again.
        File.WriteAllText(FilePath("broken"), "<Data><");
        Assert.False(Storage.Load(tree, "broken", Storage.DataType.XML, false));
        Assert.False(Storage.Load(tree, "broken", Storage.DataType.XML, false));
        Storage.Delete("broken");
    }

    [Fact]
    public void FieldSavesTheCellsItLoaded()
    {
        // A field smaller than the board's thirteen columns writes back just its own cells.
        var field = new GameObject("Field").AddComponent<Field>();
        try
        {
            var reader = XmlReader.Create(new StringReader("<Field RowCount=\"2\" ColCount=\"3\" Cells=\"011110\"></Field>"));
            reader.MoveToContent();
            field.Load(reader);
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
            {
                field.Save(writer);
            }
            Assert.Contains("Cells=\"011110\"", text.ToString());
        }
        finally
        {
            UnityEngine.Object.Destroy(field.gameObject);
            _game.Play("wait 0.1");
        }
    }

    [Fact]
    public void DataTreeRoundTripsThroughStorageInBothForms()
    {
        foreach (Storage.DataType type in new[] { Storage.DataType.Binary, Storage.DataType.XML })
        {
            var tree = new DataTree();
            tree.SetInt32("BestScore", -12);
            tree.SetBoolean("IsDarkTheme", false);
            tree.SetString("0.Name", "Mr. <Frog> & \"Ёж\"");
            tree.SetString("Gone", "x");
            tree.SetString("Gone", null);
            Storage.Save(tree, "tree", type);

            var loaded = Tree(3);
            Assert.True(Storage.Load(loaded, "tree", type));
            Assert.Equal(-12, loaded.GetInt32("BestScore", 0));
            Assert.False(loaded.GetBoolean("IsDarkTheme", true));
            Assert.Equal("Mr. <Frog> & \"Ёж\"", loaded.GetString("0.Name", null));
            Assert.Equal("none", loaded.GetString("Gone", "none"));
            // The load replaces the contents, and a key read as another type gives the default.
            Assert.Equal(0, loaded.GetInt32("Value", 0));
            Assert.Equal(0, loaded.GetInt32("IsDarkTheme", 0));
        }

        Storage.Delete("tree");
    }
}
