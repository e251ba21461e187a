/*
 * Holds one trace step as bindable properties whose strings default to empty rather than null.
 */
using System.Collections.Generic;

namespace ZalnoRia.CPROVER_Plugin
{
    /// <summary>
    /// One step of a counterexample trace, one row of the Trace Viewer.
    /// </summary>
    public class Statement
    {
        public string Function_call { get; set; } = "";
        public string Function_return { get; set; } = "";
        public string Variable { get; set; } = "";
        public string Value { get; set; } = "";
        public string File { get; set; } = "";
        public string Full_lhs { get; set; } = "";
        public string Full_lhs_value { get; set; } = "";
        public int Thread { get; set; }
        public int Line { get; set; }
        public int Step { get; set; }
        public bool IsExpanded { get; set; }

        public string embedding = "";
        /// <summary>
        /// call_stack has no initializer, so it stays null until something assigns it.
        /// </summary>
        public Stack<string> call_stack;
    }
}
