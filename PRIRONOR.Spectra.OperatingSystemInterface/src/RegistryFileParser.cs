/*
 * Turns registry-file text into a list of RegistryKeyEntry objects, using a table-driven GOLD
 * parser whose compiled tables are loaded from an embedded resource. Setup must run first. Parse
 * then steps the parser and turns each reduction into a domain object through CreateNewObject, so
 * nested productions build values, value lists and keys, and finally the key list that is returned
 * on Accept. Lexical and syntax errors become RegistryFileSyntaxException with line and column;
 * parser faults become RegistryFileFatalException. RegistryUtility maps a RegistryHive to its root
 * key and is shared by the import, export and installer code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Globalization;
using System.Reflection;

using GoldParser; // goldparser.codeplex.com (modified)
using Microsoft.Win32;

namespace PRIRONOR.Spectra.OperatingSystemInterface
{
    internal class RegistryFileParser
    {
        #region OperatingSystemInterface.RegistryFile

        /// <summary>
        /// Holds the tables loaded by Setup and the state of the parse in progress, so one object
        /// parses one input at a time.
        /// </summary>
        private readonly GoldParser.Parser _parser = new GoldParser.Parser();

        /// <summary>
        /// These numbers must match the production order in the table loaded by Setup, because
        /// CreateNewObject casts each reduction's table index to this enum to pick its case.
        /// </summary>
        private enum ProductionIndex
        {
            Newline = 0,
            Newline2 = 1,
            NewlineOpt = 2,
            NewlineOpt2 = 3,
            Start = 4,
            Header = 5,
            KeyCollectionOpt = 6,
            KeyCollectionOpt2 = 7,
            KeyAndValue = 8,
            Key = 9,
            DeleteKeyOpt = 10,
            DeleteKeyOpt2 = 11,
            KeyNameHive = 12,
            KeyNameHiveAndLiteral = 13,
            ValueCollectionOpt = 14,
            ValueCollectionOpt2 = 15,
            Value = 16,
            DefaultValueOpt = 17,
            DefaultValueOpt2 = 18,
            DataString = 19,
            DataDword = 20,
            DataMultisz = 21,
            DataBinary = 22,
            DataDelete = 23,
            StringList = 24,
            StringList2 = 25,
            StringListSeparator = 26,
            HexList = 27,
            HexList2 = 28,
            HexList3 = 29,
            HexListSeparator = 30,
            LineBreakOpt = 31,
            LineBreakOpt2 = 32,
            LineBreakOrNewlineOpt = 33,
            LineBreakOrNewlineOpt2 = 34,
        };

        private enum SymbolIndex
        {
            Eof = 0,
            Error = 1,
            Comment = 2,
            Whitespace = 3,
            Semi = 4,
            BeginKey = 5,
            Comma = 6,
            CommercialAt = 7,
            Delete = 8,
            EndKey = 9,
            Equals = 10,
            FileHeader = 11,
            HexLiteral = 12,
            Hive = 13,
            Keynameliteral = 14,
            Linebreak = 15,
            Newline = 16,
            StringLiteral = 17,
            TypeBinary = 18,
            TypeDword = 19,
            Typemultisz = 20,
            Data = 21,
            DefaultValueOpt = 22,
            DeleteKeyOpt = 23,
            Header = 24,
            HexList = 25,
            Hexlistseparator = 26,
            Key = 27,
            KeyAndValue = 28,
            KeyCollectionOpt = 29,
            KeyName = 30,
            ListSeparator = 21,
            Linebreakornewlineopt = 32,
            Nl = 33,
            Nlopt = 34,
            Start = 35,
            StringList = 36,
            StringListSeparator = 37,
            Value = 38,
            ValueCollectionOpt = 39,
        };

        #endregion

        #region Setup

        /// <summary>
        /// Must run before Parse. Without loaded tables, Parse throws RegistryFileFatalException
        /// for NotLoadedError.
        /// </summary>
        public void Setup()
        {
            // If no resource has this name, the stream is null and the BinaryReader constructor
            // throws ArgumentNullException.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PRIRONOR.Spectra.OperatingSystemInterface.Registry.RegistryFile.egt"))
            using (BinaryReader reader = new BinaryReader(stream))
            {
                _parser.LoadTables(reader);
            }
        }

        #endregion

        #region Parse

        /// <summary>
        /// Returns the object built for the final reduction, or null if that reduction did not
        /// produce a key list.
        /// </summary>
        public List<RegistryKeyEntry> Parse(TextReader reader)
        {
            List<RegistryKeyEntry> result = null;

            // Each call reopens the parser on the given reader.
            _parser.Open(reader);
            // With trimming off, every production is reported as a reduction, including those with
            // a single nonterminal child, so each one reaches CreateNewObject.
            _parser.TrimReductions = false;

            bool done = false;
            // Each Parse call advances one step, and the loop ends only on Accept or through an
            // exception.
            while (!done)
            {
                ParseMessage response = _parser.Parse();

                switch (response)
                {
                    // The tokenizer met text that matches no terminal, and the position reported
                    // is where it stopped.
                    case ParseMessage.LexicalError:
                        throw new RegistryFileSyntaxException(string.Format(CultureInfo.InvariantCulture, "Syntax Error near line {0}, column {1}: cannot recognize token",
                            _parser.CurrentPosition.Line,
                            _parser.CurrentPosition.Column));

                    case ParseMessage.SyntaxError:
                        bool first = false;
                        StringBuilder symbols = new StringBuilder();
                        // Collects the names of the symbols the grammar would have accepted at
                        // this position, for use in the message.
                        foreach (Symbol symbol in _parser.ExpectedSymbols)
                        {
                            if (first)
                            {
                                symbols.Append(" ,");
                            }
                            symbols.Append(symbol.Name);
                            first = true;
                        }

                        throw new RegistryFileSyntaxException(string.Format(CultureInfo.InvariantCulture, "Syntax Error near line {0}, column {1}: expected on of the following symbols '{2}'",
                            _parser.CurrentPosition.Line,
                            _parser.CurrentPosition.Column,
                            symbols));

                    case ParseMessage.Reduction:
                        // The built object replaces the reduction, so productions reduced later
                        // receive it through GetData as that child's value. This builds the result
                        // bottom up.
                        _parser.CurrentReduction = CreateNewObject(_parser.CurrentReduction as Reduction);

                        break;

                    case ParseMessage.Accept:
                        // After Accept, the current reduction holds the object built for Start.
                        result = _parser.CurrentReduction as List<RegistryKeyEntry>;
                        done = true;

                        break;

                    case ParseMessage.InternalError:
                        throw new RegistryFileFatalException("Fatal Error: Parser internal error.");

                    case ParseMessage.NotLoadedError:
                        throw new RegistryFileFatalException("Fatal Error: Parser tables not loaded.");

                    case ParseMessage.GroupError:
                        throw new RegistryFileSyntaxException(string.Format(CultureInfo.InvariantCulture, "Syntax Error near line {0}, column {1}: unexpected end of file",
                            _parser.CurrentPosition.Line,
                            _parser.CurrentPosition.Column));

                    // A token was only read; nothing is built and the loop continues.
                    case ParseMessage.TokenRead:
                        break;

                    // Any parser message not handled above aborts the parse.
                    default:
                        throw new NotImplementedException();
                }
            }

            return result;
        }

        #endregion

        #region Simple Reduction Methods

        #region CreateNewObject

        /// <summary>
        /// Maps one reduction to the object it stands for, where GetData(n) returns the object
        /// already built for child n. Productions without a case, such as KeyCollectionOpt2 and
        /// ValueCollectionOpt2, and the newline productions all reduce to null.
        /// </summary>
        private static object CreateNewObject(Reduction r)
        {
            object result = null;

            switch ((ProductionIndex)r.Parent.TableIndex)
            {
                #region KeyCollectionOpt

                case ProductionIndex.Start: // Start ::= KeyCollectionOpt
                    result = r.GetData<List<RegistryKeyEntry>>(1);
                    break;

                // The rule is left-recursive: the list built from the earlier keys is extended
                // with the next key, so keys stay in file order. For the first key, the list comes
                // from a production that has no case.
                case ProductionIndex.KeyCollectionOpt: // KeyCollectionOpt ::= KeyCollectionOpt KeyAndValue
                    List<RegistryKeyEntry> keyCollectionOpt = r.GetData<List<RegistryKeyEntry>>(0);
                    RegistryKeyEntry keyEntry = r.GetData<RegistryKeyEntry>(1);
                    result = keyCollectionOpt.CreateOrAdd(keyEntry);
                    break;

                #endregion

                #region KeyAndValue

                // The default value is added before the named values, so import applies it first.
                // The nullable adders skip a missing default value or a missing value list.
                case ProductionIndex.KeyAndValue: // KeyAndValue ::= Key DefaultValueOpt ValueCollectionOpt
                    RegistryKeyEntry keyAndValue = r.GetData<RegistryKeyEntry>(0);
                    RegistryValueEntry defaultValueOpt = r.GetData<RegistryValueEntry>(1);
                    List<RegistryValueEntry> valueCollectionOpt = r.GetData<List<RegistryValueEntry>>(2);

                    keyAndValue.AddValueNullable(defaultValueOpt);
                    keyAndValue.AddValueRangeNullable(valueCollectionOpt);

                    result = keyAndValue;
                    break;

                #endregion

                #region Key

                // KeyName always builds the entry with Add. Here it takes the operation from the
                // optional leading '-', so a key written with '-' becomes a Remove entry.
                case ProductionIndex.Key: // Key ::= DeleteKeyOpt KeyName Nlopt
                    RegistryOperation keyDeleteKeyOpt = r.GetData<RegistryOperation>(1);
                    RegistryKeyEntry keyKeyName = r.GetData<RegistryKeyEntry>(2);
                    keyKeyName.Operation = keyDeleteKeyOpt;

                    result = keyKeyName;
                    break;

                case ProductionIndex.DeleteKeyOpt: // DeleteKeyOpt ::= '-'
                    result = RegistryOperation.Remove;
                    break;

                case ProductionIndex.DeleteKeyOpt2: // DeleteKeyOpt ::= <Empty>
                    result = RegistryOperation.Add;
                    break;

                // A bare hive gives an empty name, which addresses the hive's root key itself.
                case ProductionIndex.KeyNameHive: // KeyName ::= hive
                    result = new RegistryKeyEntry(RegistryOperation.Add, string.Empty, Constants.HiveNameToEnum[r.GetData<string>(0)]);
                    break;

                case ProductionIndex.KeyNameHiveAndLiteral: // KeyName ::= hive keynameliteral
                    // Leading Constants.BackSlash characters are trimmed, so the name is relative
                    // to the hive root as CreateSubKey and OpenSubKey expect. The hive text is
                    // mapped to a RegistryHive through Constants.HiveNameToEnum.
                    result = new RegistryKeyEntry(RegistryOperation.Add, r.GetData<string>(1).TrimStart(Constants.BackSlash), Constants.HiveNameToEnum[r.GetData<string>(0)]);
                    break;

                #endregion

                #region ValueCollectionOpt

                case ProductionIndex.ValueCollectionOpt: // ValueCollectionOpt ::= ValueCollectionOpt Value Nlopt
                    List<RegistryValueEntry> valueCollection = r.GetData<List<RegistryValueEntry>>(0);
                    RegistryValueEntry value = r.GetData<RegistryValueEntry>(1);
                    result = valueCollection.CreateOrAdd(value);
                    break;

                #endregion

                #region Value

                // The Data reductions build the entry with an empty name; the unquoted literal
                // becomes its name here.
                case ProductionIndex.Value: // Value ::= StringLiteral '=' Data
                    RegistryValueEntry namedValue = r.GetData<RegistryValueEntry>(2);
                    namedValue.Name = r.GetUnquotedString(0);
                    result = namedValue;
                    break;

                case ProductionIndex.DefaultValueOpt: // DefaultValueOpt ::= '@' '=' Data
                    RegistryValueEntry defaultValue = r.GetData<RegistryValueEntry>(2);
                    // An empty name addresses the key's default value in RegistryKey.SetValue and
                    // DeleteValue.
                    defaultValue.Name = string.Empty;
                    result = defaultValue;
                    break;

                #endregion

                #region Data

                case ProductionIndex.DataString: // Data ::= Stringliteral
                    string dataString = r.GetUnquotedString(0);
                    // Collapses escaped backslashes so the stored string holds single ones; file
                    // text C:\\Temp is stored as C:\Temp.
                    dataString = ReplaceDoubleBackslash(dataString);
                    result = new RegistryValueEntry(RegistryOperation.Add, dataString, RegistryValueKind.String);
                    break;

                case ProductionIndex.DataDword: // Data ::= 'dword:' Hexliteral
                    // The hex literal is read as an integer and stored with kind DWord.
                    int dataDword = r.GetInteger(1);
                    result = new RegistryValueEntry(RegistryOperation.Add, dataDword, RegistryValueKind.DWord);
                    break;

                // Each string in the list is unescaped the same way. The list then becomes the
                // string array that a MultiString value is stored as.
                case ProductionIndex.DataMultisz: // Data ::= 'hex(7):' StringList
                    List<string> dataMultisz = r.GetData<List<string>>(2);
                    for (int i = 0; i < dataMultisz.Count; ++i)
                    {
                        dataMultisz[i] = ReplaceDoubleBackslash(dataMultisz[i]);
                    }
                    result = new RegistryValueEntry(RegistryOperation.Add, dataMultisz.ToArray(), RegistryValueKind.MultiString);
                    break;

                // The bytes gathered by the HexList productions become the array for a Binary
                // value. An empty list gives a zero-length value.
                case ProductionIndex.DataBinary: // Data ::= 'hex:' HexList
                    List<byte> dataBinary = r.GetData<List<byte>>(2);
                    result = new RegistryValueEntry(RegistryOperation.Add, dataBinary.ToArray(), RegistryValueKind.Binary);
                    break;

                // A '-' as data marks the value for deletion. The entry has no data and kind
                // Unknown.
                case ProductionIndex.DataDelete: // Data ::= '-'
                    result = new RegistryValueEntry(RegistryOperation.Remove);
                    break;

                #endregion

                #region StringList

                // Strings are unquoted as they are added, but unescaped only when the whole list
                // reaches DataMultisz.
                case ProductionIndex.StringList: // StringList ::= StringList ',' Stringliteral
                    List<string> stringList = r.GetData<List<string>>(0);
                    string stringListStringliteral = r.GetUnquotedString(2);
                    result = stringList.CreateOrAdd(stringListStringliteral);
                    break;

                // The first literal starts a new list by passing null to CreateOrAdd.
                case ProductionIndex.StringList2: // StringList ::= Stringliteral
                    result = ListExtensions.CreateOrAdd<string>(null, r.GetUnquotedString(0));

                    break;

                #endregion

                #region HexList

                // Each further literal is read as one byte and appended, keeping file order.
                case ProductionIndex.HexList: // HexList ::= HexList ',' Hexliteral
                    List<byte> hexList = r.GetData<List<byte>>(0);
                    byte hexListHexliteral = r.GetByte(2);
                    result = hexList.CreateOrAdd(hexListHexliteral);
                    break;

                case ProductionIndex.HexList2: // HexList ::= Hexliteral
                    result = ListExtensions.CreateOrAdd<byte>(null, r.GetByte(0));

                    break;

                case ProductionIndex.HexList3: // HexList ::= <Empty>
                    result = ListExtensions.CreateEmpty<byte>();
                    break;

                #endregion

                #region Newline

                // The newline and line-break productions carry no data and reduce to null.
                case ProductionIndex.Newline: // Newline ::= NewlineOpt Linebreak
                    break;

                case ProductionIndex.Newline2: // Newline ::= NewlineOpt Nl
                    break;

                case ProductionIndex.NewlineOpt: // NewlineOpt ::= Newline
                    break;

                case ProductionIndex.NewlineOpt2: // NewlineOpt ::= <Empty>
                    break;

                #endregion

                #region ListSeparator

                case ProductionIndex.HexListSeparator:
                    break;

                #endregion

                #region LineBreakOpt

                case ProductionIndex.LineBreakOpt: // LineBreakOpt ::= LineBreakOpt Linebreak
                    break;

                case ProductionIndex.LineBreakOpt2: // LineBreakOpt ::= <Empty>
                    break;

                #endregion

                #region LineBreakOrNewlineOpt

                case ProductionIndex.LineBreakOrNewlineOpt: // LineBreakOrNewlineOpt ::= LineBreakOrNewlineOpt Nl
                    break;

                case ProductionIndex.LineBreakOrNewlineOpt2: // LineBreakOrNewlineOpt ::= <Empty>
                    break;

                #endregion
            }

            return result;
        }

        #endregion

        #region ReplaceDoubleBackslash

        /// <summary>
        /// Replaces left to right without overlap, so a run of four backslashes becomes two, and a
        /// run of three also becomes two.
        /// </summary>
        private static string ReplaceDoubleBackslash(string value)
        {
            return value.Replace(@"\\", @"\");
        }

        #endregion

        #endregion
    }

    #region RegistryEntryExtensions

    public static class RegistryUtility
    {
        /// <summary>
        /// Only LocalMachine, CurrentUser and ClassesRoot are supported. Any other hive throws
        /// NotSupportedException, which the import, export and installer code do not catch.
        /// </summary>
        public static RegistryKey GetRootKey(RegistryHive hive)
        {
            switch (hive)
            {
                case RegistryHive.LocalMachine:
                    return Registry.LocalMachine;
                case RegistryHive.CurrentUser:
                    return Registry.CurrentUser;
                case RegistryHive.ClassesRoot:
                    return Registry.ClassesRoot;
                default:
                    throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture,
                        "The supplied Registry Hive value {0} is not supported", hive));
            }
        }
    }


    #endregion
}
