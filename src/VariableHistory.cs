/*
 * Records each variable's assignments as (step, value) pairs and answers what value it held at a
 * given step. A lookup scans a variable's list from its end and takes the first entry whose step
 * is not past the requested one. For lists in step order, that is the latest assignment so far.
 * For example, with x: (0,"?"), (3,"5"), (7,"9"), step 5 gives "5" and step 7 gives "9". "?"
 * stands for a value not yet known.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalnoRia.CPROVER_Plugin
{
    public class VariableHistory
    {
        HashSet<string> SetVars = new HashSet<string>();
        Dictionary<string, List<Tuple<int, string>>> History = new Dictionary<string, List<Tuple<int, string>>>();

        public VariableHistory(HashSet<string> set_vars)
        {
            // Keeps the caller's set itself, so later changes to it change which variables
            // GetStateAtStep reports.
            this.SetVars = set_vars;
            foreach (string var in set_vars)
            {
                // The (0, "?") seed makes every tracked variable report "?" until its first
                // assignment.
                Tuple<int, string> init_itm = new Tuple<int, string>(0, "?");
                List<Tuple<int, string>> lst_itm = new List<Tuple<int, string>>();
                lst_itm.Add(init_itm);
                this.History[var] = lst_itm;
            }
        }

        /// <summary>
        /// Each known variable goes back to its unknown value at step 0, as after the constructor.
        /// </summary>
        public void Clear()
        {
            History.Clear();
            foreach (string var in SetVars)
                History[var] = new List<Tuple<int, string>> { new Tuple<int, string>(0, "?") };
        }

        public HashSet<string> GetVariables()
        {
            return SetVars;
        }

        /// <summary>
        /// A variable outside the tracked set gets a list without the "?" seed, and GetStateAtStep
        /// does not report it.
        /// </summary>
        public void AddAssignement(string var, string val, int step)
        {
            if (History.ContainsKey(var))
                History[var].Add(new Tuple<int, string>(step, val));
            else
            {
                List<Tuple<int, string>> lst_itm = new List<Tuple<int, string>>();
                lst_itm.Add(new Tuple<int, string>(step, val));
                History[var] = lst_itm;
            }
        }

        /// <summary>
        /// A variable never tracked or assigned has no list, and the History indexer throws
        /// KeyNotFoundException. A step before every entry gives "?".
        /// </summary>
        public string GetValForVarAtStep(string var, int step)
        {
            List<Tuple<int, string>> lst_itm = new List<Tuple<int, string>>(History[var]);
            lst_itm.Reverse();
            foreach (var tup in lst_itm)
            {
                if (tup.Item1 <= step)
                {
                    return tup.Item2;
                }
            }
            return "?";
        }

        /// <summary>
        /// Reports only the tracked variables, each with its value as of the step, or "?" when no
        /// entry is at or before it.
        /// </summary>
        public Dictionary<string, string> GetStateAtStep(int step)
        {
            Dictionary<string, string> d = new Dictionary<string, string>(); // var, val
            foreach (var var in SetVars)
            {
                List<Tuple<int, string>> items = new List<Tuple<int, string>>(History[var]);
                items.Reverse();
                bool val_found = false;
                foreach (var item in items)
                {
                    if (item.Item1 <= step)
                    {
                        d[var] = item.Item2;
                        val_found = true;
                        break;
                    }
                }
                if (!val_found)
                    d[var] = "?";
            }
            return d;
        }

    }
}
