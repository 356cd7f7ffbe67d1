/*
 * Checks the rules beneath the game by calling its libraries directly: weighted PoolTable draws,
 * VariableModifier conditions and temporary impact, random picks among an Item's modifiers,
 * SaveDataManager's binary files with type refusal and version stamping, and localization lookups
 * with a key fallback. Each test opens a GameRun, and those that need GameManager or
 * LocalizationManager go to the title or into play first.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Singletons;
using MideLix.Localization;
using MideLix.Pools;
using UnityEngine;
using Xunit;

namespace MideLix.CosplayCafe.Tests
{
    /// <summary>The rules that the game rests on: pools, modifiers, saves and texts.</summary>
    public class RulesTests
    {
        [Fact]
        public void PoolFetchDrawsInProportionToTheWeights()
        {
            using var game = new GameRun();
            PoolTable table = new PoolTable();
            // Weights 1, 3 and 0: common should be about 3/4 of 4000 draws, checked within 72–78%,
            // and the zero weight never.
            table.AddVariable(new PoolVariable("rare", 1));
            table.AddVariable(new PoolVariable("common", 3));
            table.AddVariable(new PoolVariable("never", 0));

            var counts = new Dictionary<string, int> { ["rare"] = 0, ["common"] = 0, ["never"] = 0 };
            for (int i = 0; i < 4000; i++)
            {
                counts[Pool.Fetch<string>(table)]++;
            }

            Assert.InRange(counts["common"] / 4000f, 0.72f, 0.78f);
            Assert.Equal(0, counts["never"]);
            // An empty table and a table with only zero weights both give null.
            Assert.Null(Pool.Fetch<string>(new PoolTable()));
            PoolTable zero = new PoolTable();
            zero.AddVariable(new PoolVariable("none", 0));
            Assert.Null(Pool.Fetch<string>(zero));
        }

        [Fact]
        public void ModifiersChangeTheMainOrTemporaryValueOnlyWhenTheirConditionsHold()
        {
            using var game = new GameRun();
            game.ToTitle();
            game.Do("click Play", "until Text Box");
            GameManager gameManager = GameManager.Instance;
            Variable money = gameManager.moneyVariable;
            Variable customers = gameManager.customersVariable;
            float moneyBefore = gameManager.GetVariableValue(money);

            VariableModifier onlyRich = new VariableModifier
            {
                variable = money,
                value = 5,
                conditions = new[] { new Condition { variable = money, comparison = ConditionType.GreaterOrEqual, value = 1000 } }
            };
            // The condition money ≥ 1000 fails, so ApplyModifier returns false and the money is
            // unchanged.
            Assert.False(onlyRich.ApplyModifier(false));
            Assert.Equal(moneyBefore, gameManager.GetVariableValue(money));

            // Lowering the bound to 0 makes the condition hold: the call returns true and the
            // money grows by 5.
            onlyRich.conditions[0].value = 0;
            Assert.True(onlyRich.ApplyModifier(false));
            Assert.Equal(moneyBefore + 5, gameManager.GetVariableValue(money));

            float customersMain = gameManager.GetVariableValue(customers);
            float customersTemporary = gameManager.GetVariableValue(customers, true);
            // temporaryImpact changes only the temporary value, and the main value stays as it
            // was.
            Assert.True(new VariableModifier { variable = customers, value = 3, temporaryImpact = true }.ApplyModifier());
            Assert.Equal(customersTemporary + 3, gameManager.GetVariableValue(customers, true));
            Assert.Equal(customersMain, gameManager.GetVariableValue(customers));

            // Two of three to pick: one whose condition fails is never applied, none twice
            Item item = ScriptableObject.CreateInstance<Item>();
            item.randomVariablesToPick = 2;
            item.variableModifiers = new[]
            {
                new VariableModifier { variable = customers, value = 1, temporaryImpact = true, conditions = new[] { new Condition { variable = customers, comparison = ConditionType.Less, value = 0 } } },
                new VariableModifier { variable = customers, value = 10, temporaryImpact = true },
                new VariableModifier { variable = customers, value = 100, temporaryImpact = true }
            };
            var added = new HashSet<float>();
            // Picking two of three with no repeats gives 10 or 100 for a pair holding the failing
            // one, and 110 for the other pair. A sum of 20 or 200 would mean a repeated pick, and
            // 1 would mean the condition was ignored. 110 must turn up within 30 tries.
            for (int i = 0; i < 30; i++)
            {
                float before = gameManager.GetVariableValue(customers, true);
                item.ApplyModifiers();
                added.Add(gameManager.GetVariableValue(customers, true) - before);
            }
            Assert.Subset(new HashSet<float> { 0, 10, 100, 110 }, added);
            Assert.Contains(110f, added);
        }

        [Fact]
        public void SaveDataManagerSavesLoadsRefusesForeignTypesAndStampsVersions()
        {
            using var game = new GameRun();
            game.ToTitle();
            // The running game version from GameCheck, which the stamp is checked against.
            int version = Object.FindObjectOfType<MideLix.Shipyard.Security.GameCheck>().gameCheckInfo.gameVersion;

            GameData data = SaveDataManager.CreateNewData();
            // A round trip keeps the float, and a fresh save is not flagged as imported.
            data.SetValue("var_money", 42f);
            SaveDataManager.SaveData(data, "HotCoffee.dat");
            GameData loaded = SaveDataManager.LoadData("HotCoffee.dat");
            Assert.Equal(42f, loaded.ReturnValue<float>("var_money"));
            Assert.False(loaded.Contains("flag_isimporteddata"));

            // A file of another type is refused by the binder
            string foreign = Path.Combine(game.SaveFolder, "BigChug.dat");
            using (FileStream file = File.Create(foreign))
            {
                // An ArrayList serialized with BinaryFormatter: loading it must throw
                // SerializationException instead of returning data.
                new BinaryFormatter().Serialize(file, new System.Collections.ArrayList { "x" });
            }
            Assert.Throws<SerializationException>(() => SaveDataManager.LoadData("BigChug.dat"));

            // Another version is stamped with this one, and the file saved again
            GameData older = SaveDataManager.CreateNewData();
            // The file is loaded twice, so the second load reads the version and the imported flag
            // that the first load wrote back.
            older.SetValue("game_version", version - 1);
            SaveDataManager.SaveData(older, "HotCoffee.dat");
            SaveDataManager.LoadData("HotCoffee.dat");
            GameData stamped = SaveDataManager.LoadData("HotCoffee.dat");
            Assert.Equal(version, stamped.ReturnValue<int>("game_version"));
            Assert.True(stamped.ReturnValue<bool>("flag_isimporteddata"));
        }

        [Fact]
        public void LocalizationGivesTextsAndFallsBackToTheKey()
        {
            using var game = new GameRun();
            game.ToTitle();
            Assert.Equal("Play", LocalizationManager.Instance.GetLocalizedText("ui_play"));
            // An unknown key comes back unchanged.
            Assert.Equal("no_such_key", LocalizationManager.Instance.GetLocalizedText("no_such_key"));
        }
    }
}
