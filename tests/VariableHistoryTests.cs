/*
 * Checks VariableHistory on a fixed history: x is set to 1 at step 2 and to 5 at step 4, y to 7 at
 * step 6, with x and y as the known variables. A lookup returns the value of the last assignment
 * at or before the step, and ? when there is none.
 */
using System.Collections.Generic;
using Xunit;

namespace ZalnoRia.CPROVER_Plugin.Tests
{
    public class VariableHistoryTests
    {
        static VariableHistory History()
        {
            VariableHistory history = new VariableHistory(new HashSet<string> { "x", "y" });
            history.AddAssignement("x", "1", 2);
            history.AddAssignement("x", "5", 4);
            history.AddAssignement("y", "7", 6);
            return history;
        }

        [Fact]
        public void StateAtStepHoldsLastValuesAndUnknownBeforeFirstAssignment()
        {
            Dictionary<string, string> state = History().GetStateAtStep(5);

            Assert.Equal("5", state["x"]);
            Assert.Equal("?", state["y"]);
        }

        [Fact]
        public void ValueAtStepIsTheLastAssignmentAtOrBeforeIt()
        {
            VariableHistory history = History();
            history.AddAssignement("z", "3", 4);

            Assert.Equal("?", history.GetValForVarAtStep("x", 1));
            Assert.Equal("1", history.GetValForVarAtStep("x", 2));
            Assert.Equal("1", history.GetValForVarAtStep("x", 3));
            Assert.Equal("5", history.GetValForVarAtStep("x", 9));
            // z was not among the known variables yet reads ? at step 3, before its assignment at
            // step 4, while the never-mentioned w throws KeyNotFoundException.
            Assert.Equal("?", history.GetValForVarAtStep("z", 3));
            Assert.Throws<KeyNotFoundException>(() => history.GetValForVarAtStep("w", 3));
        }

        [Fact]
        public void ClearedHistoryReadsEveryKnownVariableAsUnknown()
        {
            VariableHistory history = History();
            history.Clear();

            Assert.Equal("?", history.GetStateAtStep(5)["x"]);
            Assert.Equal("?", history.GetValForVarAtStep("y", 9));
        }
    }
}
