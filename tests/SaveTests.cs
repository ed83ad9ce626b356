/*
 * Checks that a data group holding an integer, a number, a string, a bool and an int array is
 * written under one prefs key and read back after PlayerPrefs reloads its file, and that clearing
 * that key leaves each value at its default. build creates the group under key g0 with the same
 * ids and defaults each time, so a second build on the reloaded PlayerPrefs reads what the first
 * one saved.
 */
using System;
using System.IO;
using ralderix;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SaveTests
    {
        static DataGroup build(out IntegerData pInt, out NumberData pNumber, out StringData pString, out BoolData pBool, out IntArrayString pArray)
        {
            OneKeyDataSaver saver = OneKeyDataSaver.create("gD", PrefFileData.create());
            DataGroup group = DataGroup.create(0);
            group.setKey("g0");
            group.setDataSaver(saver);
            // The first argument of each create is the value's id within the group and the second
            // its default, which the clear check expects back.
            pInt = group.addData(IntegerData.create(0, 7));
            pNumber = group.addData(NumberData.create(1, 5));
            pString = group.addData(StringData.create(2, "none"));
            pBool = group.addData(BoolData.create(3, false));
            pArray = group.addData(IntArrayString.create(4, -1));
            group.load();
            return group;
        }

        [Fact]
        public void GroupValuesComeBackAfterARestartAndClearDataLeavesTheDefaults()
        {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "idle-save-" + Guid.NewGuid());
            DataGroup group = build(out var i, out var n, out var s, out var b, out var a);
            i.setValue(42);
            n.setValue(12345678901234L);
            // The comma and the quotes must survive the saved form unchanged.
            s.setValue("hero, \"name\"");
            b.setValue(true);
            a.addValue(3).addValue(-1).addValue(9);
            group.save();

            PlayerPrefsReload();
            build(out i, out n, out s, out b, out a);
            Assert.Equal(42, i.getValue());
            Assert.Equal(12345678901234L, n.getValue());
            Assert.Equal("hero, \"name\"", s.getValue());
            Assert.True(b.getValue());
            Assert.Equal(new[] { 3, -1, 9 }, a.listValues());

            // A new saver on the same key clears the stored data, so the next build finds nothing
            // and keeps every default, with no values in the array.
            OneKeyDataSaver.create("gD", PrefFileData.create()).clearData();
            PlayerPrefsReload();
            build(out i, out n, out s, out b, out a);
            Assert.Equal(7, i.getValue());
            Assert.Equal(5L, n.getValue());
            Assert.Equal("none", s.getValue());
            Assert.False(b.getValue());
            Assert.Equal(0, a.getTotalValues());
        }

        // a new start of the program: PlayerPrefs reads its file again
        internal static void PlayerPrefsReload()
        {
            // Touching PlayerPrefs while the path points to another folder makes it read from
            // there; pointing the path back makes the next access read the original file anew.
            string path = Application.persistentDataPath;
            Application.persistentDataPath = path + "-elsewhere";
            PlayerPrefs.HasKey("");
            Application.persistentDataPath = path;
        }
    }
}
