// Stand-in for the GOLD parser engine (namespace GoldParser), written for this project from the
// calls RegistryFileParser makes; it is not the original engine. A generic LR(1) parser: LoadTables
// reads a grammar in a plain text format and builds the canonical LR(1) tables from it, Open takes
// the input, and Parse drives a longest-match tokenizer (noise symbols skipped) and the LR
// automaton, one message per call. It knows nothing of any particular grammar.
//
// Grammar format, one entry per line, '#' starts a comment line:
//   symbol <Name> end|error|noise|terminal|nonterminal [<regular expression>]
//       symbols in table order; terminals and noise symbols match their expression
//   start <Name>
//   production <Head> ::= <Symbol> <Symbol> ...     (in table order; no symbols for an empty one)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GoldParser
{
    /// <summary>What one call of <see cref="Parser.Parse"/> did.</summary>
    public enum ParseMessage
    {
        TokenRead,
        Reduction,
        Accept,
        NotLoadedError,
        LexicalError,
        SyntaxError,
        /// <summary>
        /// Nothing in this stub returns GroupError or InternalError, because it has no lexical
        /// groups such as block comments; the real engine returns GroupError when the input ends
        /// inside an unclosed group.
        /// </summary>
        GroupError,
        InternalError
    }

    /// <summary>A line and a column of the input, both counted from 1.</summary>
    public struct Position
    {
        public int Line;
        public int Column;
    }

    /// <summary>A symbol of the grammar.</summary>
    public class Symbol
    {
        internal string Kind;
        internal Regex Pattern;

        public string Name { get; internal set; }

        public int TableIndex { get; internal set; }

        internal bool IsTerminal
        {
            get { return this.Kind != "nonterminal"; }
        }
    }

    /// <summary>A production of the grammar.</summary>
    public class Production
    {
        internal Symbol Head;
        internal Symbol[] Handle;

        public int TableIndex { get; internal set; }
    }

    /// <summary>A token read from the input, or a reduced nonterminal with its data.</summary>
    public class Token
    {
        public Symbol Symbol { get; internal set; }

        /// <summary>The text of a terminal, or what was made of a reduction.</summary>
        public object Data { get; set; }

        internal Position Position;
        internal int State;
    }

    /// <summary>The tokens of the handle that a production reduced.</summary>
    public class Reduction
    {
        private readonly Token[] _tokens;

        internal Reduction(Production parent, Token[] tokens)
        {
            this.Parent = parent;
            this._tokens = tokens;
        }

        public Production Parent { get; private set; }

        public int Count
        {
            get { return this._tokens.Length; }
        }

        public Token this[int index]
        {
            get { return this._tokens[index]; }
        }
    }

    /// <summary>
    /// The LR parser.
    /// </summary>
    public class Parser
    {
        private const int Accept = int.MaxValue;

        private List<Symbol> _symbols;
        private List<Production> _productions;
        private Symbol _end;
        // Per state: terminal or nonterminal index -> shift/goto state (>= 0), reduce (-1 - production), accept.
        private List<Dictionary<int, int>> _actions;

        private string _input;
        private int _offset;
        private Position _position;
        private Token _lookahead;
        private Stack<Token> _stack;

        public bool TrimReductions { get; set; }

        public Position CurrentPosition { get; private set; }

        /// <summary>Gets or sets the data of the token on top of the stack: the last reduction.</summary>
        public object CurrentReduction
        {
            get { return this._stack.Peek().Data; }
            set { this._stack.Peek().Data = value; }
        }

        /// <summary>The terminals that the current state can go on with.</summary>
        public IEnumerable<Symbol> ExpectedSymbols
        {
            get
            {
                return this._actions[this._stack.Peek().State].Keys
                    .Select(index => this._symbols[index]).Where(symbol => symbol.IsTerminal);
            }
        }

        /// <summary>Reads the grammar and builds the parse tables.</summary>
        public void LoadTables(BinaryReader reader)
        {
            // The real GOLD engine's LoadTables reads the binary table file that the GOLD Builder
            // compiles, with its LALR and DFA tables already built; this stub instead reads the
            // whole stream as UTF-8 text and builds canonical LR(1) tables itself in BuildTables,
            // so it takes only a grammar written in the text format of the header.
            string text = new StreamReader(reader.BaseStream, Encoding.UTF8).ReadToEnd();
            var symbols = new Dictionary<string, Symbol>();
            this._symbols = new List<Symbol>();
            this._productions = new List<Production>();
            Symbol start = null;

            foreach (string rawLine in text.Split('\n'))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }

                string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                switch (parts[0])
                {
                    case "symbol":
                        var symbol = new Symbol { Name = parts[1], Kind = parts[2], TableIndex = this._symbols.Count };
                        if (parts.Length > 3)
                        {
                            string pattern = Regex.Match(line, @"^\S+\s+\S+\s+\S+\s+(.*)$").Groups[1].Value;
                            symbol.Pattern = new Regex(@"\G(?:" + pattern + ")", RegexOptions.CultureInvariant);
                        }
                        symbols.Add(symbol.Name, symbol);
                        this._symbols.Add(symbol);
                        break;
                    case "start":
                        start = symbols[parts[1]];
                        break;
                    case "production":
                        this._productions.Add(new Production
                        {
                            TableIndex = this._productions.Count,
                            Head = symbols[parts[1]],
                            Handle = parts.Skip(3).Select(name => symbols[name]).ToArray()
                        });
                        break;
                    default:
                        throw new InvalidDataException("Unknown grammar line: " + line);
                }
            }

            this._end = this._symbols.First(symbol => symbol.Kind == "end");
            this.BuildTables(start);
        }

        /// <summary>Takes the input to parse.</summary>
        public void Open(TextReader reader)
        {
            this._input = reader.ReadToEnd();
            this._offset = 0;
            this._position = new Position { Line = 1, Column = 1 };
            this._lookahead = null;
            this._stack = new Stack<Token>();
            this._stack.Push(new Token { State = 0 });
        }

        /// <summary>Goes on until a token is read, a production is reduced, the input is accepted or an error is found.</summary>
        public ParseMessage Parse()
        {
            if (this._actions == null || this._input == null)
            {
                return ParseMessage.NotLoadedError;
            }

            while (true)
            {
                if (this._lookahead == null)
                {
                    this._lookahead = this.ReadToken();
                    if (this._lookahead == null)
                    {
                        return ParseMessage.LexicalError;
                    }
                    this.CurrentPosition = this._lookahead.Position;
                    return ParseMessage.TokenRead;
                }

                int action;
                if (!this._actions[this._stack.Peek().State].TryGetValue(this._lookahead.Symbol.TableIndex, out action))
                {
                    return ParseMessage.SyntaxError;
                }

                if (action == Accept)
                {
                    return ParseMessage.Accept;
                }

                if (action >= 0)
                {
                    this._lookahead.State = action;
                    this._stack.Push(this._lookahead);
                    this._lookahead = null;
                    continue;
                }

                Production production = this._productions[-1 - action];
                var tokens = new Token[production.Handle.Length];
                for (int i = tokens.Length - 1; i >= 0; i--)
                {
                    tokens[i] = this._stack.Pop();
                }

                var head = new Token { Symbol = production.Head, Position = this.CurrentPosition };
                head.State = this._actions[this._stack.Peek().State][production.Head.TableIndex];
                bool trim = this.TrimReductions && tokens.Length == 1 && !tokens[0].Symbol.IsTerminal;
                head.Data = trim ? tokens[0].Data : new Reduction(production, tokens);
                this._stack.Push(head);
                if (!trim)
                {
                    return ParseMessage.Reduction;
                }
            }
        }

        /// <summary>
        /// Reads the longest token at the current offset (the first symbol in table order wins a
        /// tie), skipping noise; gives null where no symbol matches.
        /// </summary>
        private Token ReadToken()
        {
            while (true)
            {
                var token = new Token { Position = this._position };
                if (this._offset >= this._input.Length)
                {
                    token.Symbol = this._end;
                    return token;
                }

                string text = string.Empty;
                foreach (Symbol symbol in this._symbols.Where(s => s.Pattern != null))
                {
                    Match match = symbol.Pattern.Match(this._input, this._offset);
                    if (match.Success && match.Length > text.Length)
                    {
                        token.Symbol = symbol;
                        text = match.Value;
                    }
                }

                if (token.Symbol == null)
                {
                    this.CurrentPosition = this._position;
                    return null;
                }

                for (int i = 0; i < text.Length; i++)
                {
                    bool lineEnd = text[i] == '\n' || (text[i] == '\r' && (i + 1 == text.Length || text[i + 1] != '\n'));
                    this._position = lineEnd
                        ? new Position { Line = this._position.Line + 1, Column = 1 }
                        : new Position { Line = this._position.Line, Column = this._position.Column + 1 };
                }
                this._offset += text.Length;

                if (token.Symbol.Kind != "noise")
                {
                    token.Data = text;
                    return token;
                }
            }
        }

        #region Canonical LR(1) tables

        private struct Item
        {
            public int Production;   // -1: the added production that accepts the start symbol
            public int Dot;
            public int Lookahead;
        }

        private Symbol[] HandleOf(int production, Symbol start)
        {
            return production < 0 ? new[] { start } : this._productions[production].Handle;
        }

        private void BuildTables(Symbol start)
        {
            // FIRST sets of the nonterminals, and which of them derive the empty string.
            var first = this._symbols.ToDictionary(s => s.TableIndex, s => new HashSet<int>());
            var nullable = new HashSet<int>();
            for (bool changed = true; changed; )
            {
                changed = false;
                foreach (Production production in this._productions)
                {
                    HashSet<int> set = first[production.Head.TableIndex];
                    bool allNullable = true;
                    foreach (Symbol symbol in production.Handle)
                    {
                        changed |= symbol.IsTerminal ? set.Add(symbol.TableIndex) : AddAll(set, first[symbol.TableIndex]);
                        if (symbol.IsTerminal || !nullable.Contains(symbol.TableIndex))
                        {
                            allNullable = false;
                            break;
                        }
                    }
                    if (allNullable)
                    {
                        changed |= nullable.Add(production.Head.TableIndex);
                    }
                }
            }

            Func<HashSet<Item>, HashSet<Item>> closure = items =>
            {
                var result = new HashSet<Item>(items);
                var work = new Stack<Item>(items);
                while (work.Count > 0)
                {
                    Item item = work.Pop();
                    Symbol[] handle = this.HandleOf(item.Production, start);
                    if (item.Dot >= handle.Length || handle[item.Dot].IsTerminal)
                    {
                        continue;
                    }

                    // The lookaheads: FIRST of what follows the nonterminal, then the item's own.
                    var lookaheads = new HashSet<int>();
                    bool restNullable = true;
                    for (int i = item.Dot + 1; i < handle.Length && restNullable; i++)
                    {
                        if (handle[i].IsTerminal)
                        {
                            lookaheads.Add(handle[i].TableIndex);
                            restNullable = false;
                        }
                        else
                        {
                            lookaheads.UnionWith(first[handle[i].TableIndex]);
                            restNullable = nullable.Contains(handle[i].TableIndex);
                        }
                    }
                    if (restNullable)
                    {
                        lookaheads.Add(item.Lookahead);
                    }

                    foreach (Production production in this._productions.Where(p => p.Head == handle[item.Dot]))
                    {
                        foreach (int lookahead in lookaheads)
                        {
                            var added = new Item { Production = production.TableIndex, Dot = 0, Lookahead = lookahead };
                            if (result.Add(added))
                            {
                                work.Push(added);
                            }
                        }
                    }
                }
                return result;
            };

            var states = new List<HashSet<Item>>();
            var stateIndex = new Dictionary<string, int>();
            this._actions = new List<Dictionary<int, int>>();
            Func<HashSet<Item>, int> addState = items =>
            {
                string key = string.Join(";", items.Select(i => i.Production + "," + i.Dot + "," + i.Lookahead).OrderBy(s => s, StringComparer.Ordinal));
                int index;
                if (!stateIndex.TryGetValue(key, out index))
                {
                    index = states.Count;
                    stateIndex.Add(key, index);
                    states.Add(items);
                    this._actions.Add(new Dictionary<int, int>());
                }
                return index;
            };

            addState(closure(new HashSet<Item> { new Item { Production = -1, Dot = 0, Lookahead = this._end.TableIndex } }));
            for (int state = 0; state < states.Count; state++)
            {
                var moves = new Dictionary<int, HashSet<Item>>();
                foreach (Item item in states[state])
                {
                    Symbol[] handle = this.HandleOf(item.Production, start);
                    if (item.Dot < handle.Length)
                    {
                        HashSet<Item> kernel;
                        if (!moves.TryGetValue(handle[item.Dot].TableIndex, out kernel))
                        {
                            moves.Add(handle[item.Dot].TableIndex, kernel = new HashSet<Item>());
                        }
                        kernel.Add(new Item { Production = item.Production, Dot = item.Dot + 1, Lookahead = item.Lookahead });
                    }
                    else
                    {
                        this.SetAction(state, item.Lookahead, item.Production < 0 ? Accept : -1 - item.Production);
                    }
                }

                foreach (KeyValuePair<int, HashSet<Item>> move in moves)
                {
                    this.SetAction(state, move.Key, addState(closure(move.Value)));
                }
            }
        }

        private void SetAction(int state, int symbol, int action)
        {
            int existing;
            if (this._actions[state].TryGetValue(symbol, out existing) && existing != action)
            {
                throw new InvalidDataException("The grammar is not LR(1): conflict on " + this._symbols[symbol].Name);
            }
            this._actions[state][symbol] = action;
        }

        private static bool AddAll(HashSet<int> target, HashSet<int> source)
        {
            int count = target.Count;
            target.UnionWith(source);
            return target.Count != count;
        }

        #endregion
    }
}
