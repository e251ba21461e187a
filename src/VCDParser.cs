/*
 * Reads a VCD text file into Signal objects that record each variable's value over time. Tokenize
 * must run first: it reads every line into a list of (kind, text, number) tuples and closes the
 * file, switching from declaration rules to value-change rules after the line holding
 * $enddefinitions. Parse then walks that list through GetNextToken, creating a Signal for each
 * $var declaration and, after the definitions end, storing each change at the latest time stamp.
 * FlattenSignals then gathers one-bit signals and the bit parts of wider ones into one map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ZalnoRia.CPROVER_Plugin
{
    class VCDParser
    {
        /// <summary>
        /// Signals has one entry per declared variable, keyed by its reference name; Flat_Signals
        /// holds only one-bit signals, with the parts of wider ones under keys such as "data::0".
        /// </summary>
        public Dictionary<string, Signal> Signals = new Dictionary<string, Signal>();
        public Dictionary<string, Signal> Flat_Signals = new Dictionary<string, Signal>();

        /// <summary>
        /// Link the short identifier code used in value changes to the reference name used as the
        /// Signals key; a repeated id or name replaces the earlier mapping.
        /// </summary>
        private Dictionary<string, string> RefToId = new Dictionary<string, string>();
        private Dictionary<string, string> IdToRef = new Dictionary<string, string>();
        private Dictionary<string, int> RefToSize = new Dictionary<string, int>();
        private string line;
        private StreamReader stream;
        private int index_current_token = 0;
        private Tuple<string, string, int> last_token;
        public int global_last_time_stamp = 0;

        private List<Tuple<string, string, int>> token_list = new List<Tuple<string, string, int>>();
        /// <summary>
        /// Tokenize leaves this true once it has passed the definitions, so Parse resets it before
        /// walking the tokens.
        /// </summary>
        private bool var_change_start = false;

        private bool parsing_error = false;

        public VCDParser(string file)
        {
            stream = new StreamReader(file);
        }

        /// <summary>
        /// Returns the next token and records it in last_token, which ParseDeclaration and
        /// ParseVarChanges start from. Once the list is used up it returns ("", "", -1), whose
        /// empty kind ends the Parse loop.
        /// </summary>
        public Tuple<string, string, int> GetNextToken()
        {
            if (!(index_current_token >= token_list.Count || token_list.Count < 0))
            {
                index_current_token++;
                last_token = token_list[index_current_token - 1];
                return token_list[index_current_token-1];
            }
            Tuple<string, string, int> dummy = new Tuple<string, string, int>("", "", -1);
            return dummy;
        }

        public void ReadLine()
        {
            line = stream.ReadLine();
        }

        /// <summary>
        /// A composed signal adds each one-bit part under the part's own Ref, e.g. a 3-bit "data"
        /// gives "data::0" to "data::2"; a one-bit signal keeps its Signals key. Repeated keys
        /// overwrite.
        /// </summary>
        public void FlattenSignals()
        {
            foreach (var s in Signals)
            {
                if (s.Value.composed)
                {
                    List<Signal> sigs = s.Value.signals;
                    foreach (Signal sig in sigs)
                    {
                        Flat_Signals[sig.Ref] = sig;
                    }
                }
                else
                {
                    Flat_Signals[s.Key] = s.Value;
                }
            }
        }

        public string PrintSignalValues()
        {
            string to_return = "";
            foreach (KeyValuePair<string, Signal> sig in Signals)
                to_return += sig.Value.PrintSignalValues();
            return to_return;
        }

        /// <summary>
        /// Before the definitions end, only $var tokens start work, and the tokens a declaration
        /// consumes are not seen by this loop. From key_word_enddefinitions on, every token, that
        /// one included, goes to ParseVarChanges, which ignores kinds it does not handle.
        /// </summary>
        public void Parse()
        {
            var_change_start = false;
            Tuple<string, string, int> token = GetNextToken();
            while (token.Item1 != "" && (!parsing_error))
            {
                if (token.Item1 == "key_word_enddefinitions")
                    var_change_start = true;

                if (var_change_start == true)
                {
                    ParseVarChanges();
                    token = GetNextToken();
                    continue;
                }

                if (token.Item1 == "var_key_word")
                    ParseDeclaration();

                token = GetNextToken();
            }
        }

        /// <summary>
        /// Expects var_key_word, var_type, int (size), id (identifier code), id (reference name);
        /// "$var wire 8 # data $end" gives an 8-bit Signal with Id "#" and Ref "data". Any other
        /// sequence after $var reports a format error.
        /// </summary>
        public void ParseDeclaration()
        {
            string id, rf;
            int size;
            Tuple<string, string, int> token = last_token;
            if (token.Item1 == "var_key_word")
            {
                token = GetNextToken();
                if (token.Item1 == "var_type")
                {
                    token = GetNextToken();
                    if (token.Item1 == "int")
                    {
                        size = token.Item3;
                        token = GetNextToken();
                        if (token.Item1 == "id")
                        {
                            id = token.Item2;
                            token = GetNextToken();
                            if (token.Item1 == "id")
                            {
                                rf = token.Item2;
                                Signal sig = new Signal(id, rf, size);
                                IdToRef[id] = rf;
                                RefToId[rf] = id;
                                Signals[rf] = sig;
                                return;
                            }
                        }
                    }

                }
                ParsingError();
            }
        }

        /// <summary>
        /// A time stamp moves the current time; a one-bit change is stored on the signal found
        /// through IdToRef; a vector consumes its following id token itself. An identifier never
        /// declared makes the IdToRef lookup throw KeyNotFoundException.
        /// </summary>
        public void ParseVarChanges()
        {
            Tuple<string, string, int> token = last_token;
            string id;
            string rf;
            if (token.Item1 == "time_stamp")
            {
                global_last_time_stamp = token.Item3;
            }
            else if (token.Item1 == "sig")
            {
                id = token.Item2;
                rf = IdToRef[id];
                Signals[rf].AddValueAtTime(token.Item3, global_last_time_stamp);
            }
            else if (token.Item1 == "multi_sig")
            {
                string bit_string = token.Item2;
                List<int> bits = MyUtil.GetBitsFromBitString(bit_string);
                token = GetNextToken();
                if (token.Item1 == "id")
                {
                    id = token.Item2;
                    rf = IdToRef[id];
                    // A dump may leave out leading zeros, so the bits are padded on the left to the
                    // signal's size. A one-bit signal then takes its bit itself, as with a one-bit
                    // change; a wider one gives its bits to its one-bit parts by position.
                    while (bits.Count < Signals[rf].Size)
                        bits.Insert(0, 0);
                    // For example, a 4-bit signal given bits [1,0] ends with [0,0,1,0], and part 0
                    // receives the leftmost bit.
                    if (bits.Count == 1)
                        Signals[rf].AddValueAtTime(bits[0],global_last_time_stamp);
                    else
                        Signals[rf].AddMultipleValuesAtTime(bits,global_last_time_stamp);
                }
                else
                {
                    ParsingError();
                }
            }
        }

        private void ParsingError()
        {
            parsing_error = true;
            MessageBox.Show("Error in VCD File format",MyDataBase.error_message_header);
        }

        /// <summary>
        /// Builds the whole token list in one pass and closes the stream, so a second call would
        /// read a closed stream. Lines split on spaces and tabs; blank lines and empty pieces from
        /// repeated delimiters give no tokens.
        /// </summary>
        public void Tokenize()
        {
            char[] delimiters = { ' ', '\t' };
            while ((line = stream.ReadLine()) != null)
            {
                if (var_change_start == false && line.Length > 0)
                { 
                    string[] tokens = line.Split(delimiters);
                    foreach (string token in tokens)
                    {
                        if (token == null || token.Length == 0)
                            continue;

                        if (token == "$var")
                        {
                            Tuple<string, string, int> new_token = new Tuple<string, string, int>("var_key_word", "", -1);
                            token_list.Add(new_token);
                            continue;
                        }

                        if (token == "$end" || token == "$upscope" || token == "$timescale" || token == "$scope" || token == "$enddefinitions" || token == "$comment")
                        {
                            // The dollar sign is dropped, so "$enddefinitions" becomes kind
                            // "key_word_enddefinitions", the kind Parse waits for.
                            Tuple<string, string, int> new_token = new Tuple<string, string, int>("key_word_"+token.Substring(1,token.Length-1), "", -1);
                            token_list.Add(new_token);
                            continue;
                        }

                        //Varible scope types (if any), begin,fork,function,module,task
                        if (token == "begin" || token == "fork" || token == "function" || token == "module" || token == "task")
                        {
                            Tuple<string, string, int> new_token = new Tuple<string, string, int>("scope_type", token, -1);
                            token_list.Add(new_token);
                            continue;
                        }

                        //Simulation Data Dump Keywords
                        if ( token == "$dumpall" || token == "$dumpoff" || token == "$dumpon"||token == "$dumpvars" )
                        {
                            Tuple<string, string, int> new_token = new Tuple<string, string, int>("dump_section", token.Substring(1,token.Length-1), -1);
                            token_list.Add(new_token);
                            continue;
                        }
                        //Variable types
                        if ( token == "event" || token == "integer" || token == "parameter" || token == "real" ||
                            token == "reg" || token == "supply0" || token == "supply1" || token == "time" || token == "tri" ||
                            token == "triand" || token == "trior" || token == "trireg" || token == "tri0" || token == "tri1" || token == "wand" || token == "wire" || token == "wor")
                        {
                            Tuple<string, string, int> new_token = new Tuple<string, string, int>("var_type", token, -1);
                            token_list.Add(new_token);
                            continue;
                        }
                        if (MyUtil.isInteger(token)) //The next token after <variable type> has to be its bit value
                        {
                            Tuple<string, string, int> new_token = new Tuple<string, string, int>("int", "", Convert.ToInt32(token));
                            token_list.Add(new_token);
                            continue;
                        }
                        //ID or Reference
                        if (!((token[0] == '$' || Char.IsDigit(token[0])) && token != "$"))
                        {
                            Tuple<string, string, int> new_token = new Tuple<string, string, int>("id", token, -1);
                            token_list.Add(new_token);
                            continue;
                        }
                    }
                }
                else
                    if (var_change_start == true && line.Length > 0)
                    {
                        string[] tokens = line.Split(delimiters);
                        foreach (string token in tokens)
                        {
                            if (token == null || token.Length == 0)
                                continue;

                            // The first character is the value and the rest the identifier, e.g.
                            // "1#" gives ("sig", "#", 1). Values such as x or z miss this case and
                            // end as id tokens that ParseVarChanges ignores.
                            if (token[0] == '1' || token[0] == '0') //Single bit value
                            {
                                Tuple<string, string, int> new_token = new Tuple<string, string, int>("sig", token.Substring(1,token.Length-1), Convert.ToInt32(token.Substring(0,1)));
                                token_list.Add(new_token);
                                continue;
                            }
                            // Vectors not starting with 0 or 1 are dropped, and their identifier,
                            // the next token, then stands alone as an ignored id.
                            if (token[0] == 'b') //mutiple values; vector of bits
                            {
                                if (token[1] == '1' || token[1]=='0')
                                {
                                    Tuple<string, string, int> new_token = new Tuple<string, string, int>("multi_sig", token.Substring(1, token.Length - 1), -1);
                                    token_list.Add(new_token);
                                }
                                continue;
                            }
                            // '#' followed by a number is a time stamp; '#' alone or with
                            // other characters is an id.
                            if (token[0] == '#' && MyUtil.isInteger(token.Substring(1))) //time stamp update
                            {
                                Tuple<string, string, int> new_token = new Tuple<string, string, int>("time_stamp", "", Convert.ToInt32(token.Substring(1, token.Length - 1)));
                                token_list.Add(new_token);
                                continue;
                            }
                            else
                            {
                                Tuple<string, string, int> new_token = new Tuple<string, string, int>("id", token, -1);
                                token_list.Add(new_token);
                            }
                        }
                    }
                // The switch comes after the line is tokenized, so the $enddefinitions line itself
                // follows declaration rules; any line containing that text switches modes, even
                // inside a comment.
                if (IsEndDefinition(line))
                {
                    var_change_start = true;
                }
            }
            stream.Close();
        }

        private void parse_line(string ln)
        {
        }

        private bool IsEndDefinition(string line)
        {
            return line.IndexOf("$enddefinitions") >= 0;
        }

    }

    /// <summary>
    /// values maps a time to the value set then. A signal wider than one bit is composed and keeps
    /// one one-bit part per bit in signals; its own values stay at the default unless a one-bit
    /// change names it.
    /// </summary>
    public class Signal
    {
        public string Id { get; set; }
        public string Ref { get; set; }
        public int Size { get; set; }
        public bool composed = false;
        public List<Signal> signals;
        public Dictionary<int, int> values = new Dictionary<int, int>();
        public int last_time_stamp = 0;
        public int last_value = 0;

        public Signal() { }

        /// <summary>
        /// Every signal starts at 0 at time 0. Size 3 with id "#" and ref "data" gives parts
        /// "#::0"/"data::0" through "#::2"/"data::2", each of size 1.
        /// </summary>
        public Signal(string id, string rf, int size)
        {
            Id = id;
            Ref = rf;
            Size = size;
            values[0] = 0; //default value at time 0
            if (size > 1)
            {
                composed = true;
                signals = new List<Signal>();
                for (int i = 0; i < size; i++)
                {
                    Signal sig = new Signal(id +"::"+ i, rf + "::" + i, 1);
                    signals.Add(sig);
                }
            }
        }

        /// <summary>
        /// The given dictionary itself becomes values, not a copy; Size stays 0 and the signal is
        /// not composed.
        /// </summary>
        public Signal(Dictionary<int, int> val)
        {
            values = val;
        }

        public Signal(List<Signal> sigs) //Constructor for a vector of signals
        {
            signals = sigs;
            composed = true;
        }

        /// <summary>
        /// A plain signal prints a header line naming its Ref, then one "[time, value]" pair per
        /// entry, such as "  [5, 1]"; a composed signal prints only its parts in list order. Both
        /// end with two newlines.
        /// </summary>
        public string PrintSignalValues()
        {
            string to_return = "";
            if (!composed)
            {
                to_return += "-------- SIGNAL: " + Ref + " --------\n";
                foreach (KeyValuePair<int, int> val in values)
                {
                    to_return += "  [" + val.Key + ", " + val.Value + "]";
                }
            }
            else
            {
                foreach (Signal sig in signals)
                    to_return+=sig.PrintSignalValues();
            }
            to_return += "\n\n";
            return to_return;
        }

        /// <summary>
        /// A second value at the same time replaces the first; last_value follows the latest call,
        /// whatever its time.
        /// </summary>
        public void AddValueAtTime(int val, int time)
        {
            last_value = val;
            values[time] = val;
        }

        /// <summary>
        /// Part i gets vals[i], so the signal needs at least as many parts as vals has entries, or
        /// the index throws.
        /// </summary>
        public void AddMultipleValuesAtTime(List<int> vals, int time)
        {
            for (int i = 0; i < vals.Count; i++)
                signals[i].AddValueAtTime(vals[i], time);
        }

    }

}
