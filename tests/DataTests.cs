/*
 * Checks the data classes on their own, without starting the game. It covers a player account
 * passed through the JSON serializer, the CSV reader's grid, currencies created from a code, and
 * how attribute modifiers combine. Each test builds its own objects, so the tests share no state
 * and need no order.
 */
using System.Linq;
using ColorSpin.Social;
using Common.AttributeParameters;
using Common.AttributeParameters.Modifiers;
using Common.Economics;
using Common.Serialization;
using Xunit;

namespace Tests
{
    public sealed class DataTests
    {
        [Fact]
        public void AnAccountKeepsItsSerializedMembersThroughJson()
        {
            // The account starts with currency 30, level 4 and endless level 9, and one failed
            // level is added before serializing.
            var account = new PlayerAccount("id-1", "name", 30, 4, 9);
            account.IncreaseFailedLevels();
            account.IncreaseTutorialStep(Common.Tutorial.TutorialSteps.Upgrade);

            var copy = JsonSerializer.Deserialize<PlayerAccount>(JsonSerializer.Serialize(account));

            Assert.Equal("id-1", copy.PlayerId);
            Assert.Equal(30, copy.Currency);
            Assert.Equal(4u, copy.CurrentLevel);
            Assert.Equal(9u, copy.CurrentEndlessLevel);
            Assert.True(copy.IsTutorialStepCompleted(Common.Tutorial.TutorialSteps.Upgrade));
            // The failed-level count was raised to 1 on the original but reads 0 on the copy, so
            // the test requires that this count is not carried through JSON.
            Assert.Equal(0u, copy.FailedLevelsCount);
        }

        [Fact]
        public void TheCsvGridIsIndexedByColumnThenLine()
        {
            // The quoted "4,5" is one cell. The grid is one larger than the data in each
            // dimension: two columns give upper bound 2 and three lines give upper bound 3. The
            // cell missing from the last line is null, not an empty string.
            var grid = CsvReader.SplitCsvGrid("6,3\n7,\"4,5\"\n10");

            Assert.Equal(2, grid.GetUpperBound(0));
            Assert.Equal(3, grid.GetUpperBound(1));
            Assert.Equal("6", grid[0, 0]);
            Assert.Equal("3", grid[1, 0]);
            Assert.Equal("4,5", grid[1, 1]);
            Assert.Equal("10", grid[0, 2]);
            Assert.Null(grid[1, 2]);
        }

        [Fact]
        public void CurrenciesAreMadeByCodeAndRaiseChanged()
        {
            Assert.IsType<HardCurrency>(EconomicsHelper.CreateCurrency("HC", 1));
            var real = EconomicsHelper.CreateCurrency("USD", 5);
            Assert.IsType<RealMoneyCurrency>(real);
            Assert.Equal("USD", real.CurrencyCode);

            // A soft currency may go below zero: 10 + 5 - 20 = -5. Each Increase or Decrease
            // raises Changed once, so there are 2 changes.
            var soft = EconomicsHelper.CreateCurrency("SC", 10);
            Assert.Equal("SC", soft.CurrencyCode);
            int changes = 0;
            soft.Changed += () => changes++;
            soft.Increase(5);
            soft.Decrease(20);
            Assert.Equal(-5, soft.Current);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void AbsoluteModifiersAddAndRelativeOnesScaleTheBaseValue()
        {
            // Relative modifiers scale the base value, not the running total: 10 + 5 + 10 * 0.5 =
            // 20.
            var parameter = new AttributeParameter(10);
            parameter.ApplyModifier(new Modifier(ModifierType.Absolute, 5));
            parameter.ApplyModifier(new Modifier(ModifierType.Relative, 0.5f));
            Assert.Equal(20f, parameter.Value);

            // A newly built modifier equal to the applied one removes it, so removal matches by
            // value: 10 + 10 * 0.5 = 15.
            parameter.RemoveModifier(new Modifier(ModifierType.Absolute, 5));
            Assert.Equal(15f, parameter.Value);

            // 10 + 5 - 100 = -85, and the test requires the value to be held at 0.
            parameter.ApplyModifier(new Modifier(ModifierType.Absolute, -100));
            Assert.Equal(0f, parameter.Value);
        }
    }
}
