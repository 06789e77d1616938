#pragma warning disable 168, 219
#pragma warning disable 162

using System;
using System.CodeDom.Compiler;

using Antlr.Runtime;

using Core;

namespace Pridelix.Core
{
    [CLSCompliant(false)]
    [GeneratedCode("ANTLR", "3.5.0.1")]
    public sealed class LatexLexer : Lexer
    {
        public const int EOF = -1;
        public const int COMMAND = 4;
        public const int COMMENT = 5;
        public const int CSV = 6;
        public const int CURLY_CLOSE = 7;
        public const int CURLY_OPEN = 8;
        public const int END_TAG = 9;
        public const int ID = 10;
        public const int NORMALCHAR = 11;
        public const int ROOT = 12;
        public const int SPECIALCHAR = 13;
        public const int SQUARE_CLOSE = 14;
        public const int SQUARE_OPEN = 15;
        public const int START_TAG = 16;
        public const int TEXT = 17;
        public const int UNICODE = 18;
        public const int WS = 19;
        private const int TOKEN_CHANNEL = 99;

        public LatexLexer()
        {
        }

        public LatexLexer(ICharStream input)
            : this(input, new RecognizerSharedState())
        {
        }

        public LatexLexer(ICharStream input, RecognizerSharedState state)
            : base(input, state)
        {
        }

        public override string GrammarFileName
        {
            get { return StringResources.fc(155069); }
        }

        // lexer rules
        #region Rules
        [GrammarRule("UNICODE")]
        private void mUNICODE()
        {
            try
            {
                if ((input.LA(1) >= '\u007F' && input.LA(1) <= '\uFFFE'))
                {
                    input.Consume();
                }
                else
                {
                    MismatchedSetException mse = new MismatchedSetException(null, input);
                    Recover(mse);
                    throw mse;
                }
            }
            finally
            {
                // do for sure before leaving
            }
        }

        [GrammarRule("SPECIALCHAR")]
        private void mSPECIALCHAR()
        {
            try
            {
                if ((input.LA(1) >= '!' && input.LA(1) <= '$') || (input.LA(1) >= '&' && input.LA(1) <= '/') || (input.LA(1) >= ':' && input.LA(1) <= '@') || (input.LA(1) >= '^' && input.LA(1) <= '`') || input.LA(1) == '|' || input.LA(1) == '~')
                {
                    input.Consume();
                }
                else
                {
                    MismatchedSetException mse = new MismatchedSetException(null, input);
                    Recover(mse);
                    throw mse;
                }
            }
            finally
            {
                // do for sure before leaving
            }
        }

        [GrammarRule("NORMALCHAR")]
        private void mNORMALCHAR()
        {
            try
            {
                if ((input.LA(1) >= '0' && input.LA(1) <= '9') || (input.LA(1) >= 'A' && input.LA(1) <= 'Z') || (input.LA(1) >= 'a' && input.LA(1) <= 'z'))
                {
                    input.Consume();
                }
                else
                {
                    MismatchedSetException mse = new MismatchedSetException(null, input);
                    Recover(mse);
                    throw mse;
                }
            }
            finally
            {
                // do for sure before leaving
            }
        }

        // $ANTLR start "ID"
        [GrammarRule("ID")]
        private void mID()
        {
            try
            {
                {
                    try
                    {
                        while (true)
                        {
                            int alt1 = 2;
                            try
                            {
                                int LA1_0 = input.LA(1);

                                if (((LA1_0 >= '0' && LA1_0 <= '9') || (LA1_0 >= 'A' && LA1_0 <= 'Z') || (LA1_0 >= 'a' && LA1_0 <= 'z')))
                                {
                                    alt1 = 1;
                                }
                            }
                            finally
                            {
                                // hidden block
                            }

                            switch (alt1)
                            {
                                case 1:
                                    {
                                    if ((input.LA(1) >= '0' && input.LA(1) <= '9') || (input.LA(1) >= 'A' && input.LA(1) <= 'Z') || (input.LA(1) >= 'a' && input.LA(1) <= 'z'))
                                    {
                                        input.Consume();
                                    }
                                    else
                                    {
                                        MismatchedSetException mse = new MismatchedSetException(null, input);
                                        Recover(mse);
                                        throw mse;
                                    }
                                    }
                                    break;

                                default:
                                    return;
                            }
                        }
                    }
                    finally
                    {
                        // do for sure before leaving
                    }
                }
            }
            finally
            {
                // do for sure before leaving
            }
        }
        // $ANTLR end "ID"

        // $ANTLR start "TEXT"
        [GrammarRule("TEXT")]
        private void mTEXT()
        {
            try
            {
                int _type = TEXT;
                int _channel = TokenChannels.Default;
                {
                    int cnt2 = 0;
                    try
                    {
                        while (true)
                        {
                            int alt2 = 2;
                            try
                            {
                                int LA2_0 = input.LA(1);

                                if ((LA2_0 >= '!' && LA2_0 <= '$') || (LA2_0 >= '&' && LA2_0 <= 'Z') || (LA2_0 >= '^' && LA2_0 <= 'z') || LA2_0 == '|' || (LA2_0 >= '~' && LA2_0 <= '\uFFFE'))
                                {
                                    alt2 = 1;
                                }
                            }
                            finally
                            {
                                // hidden block
                            }

                            if (alt2 == 1)
                            {
                                if ((input.LA(1) >= '!' && input.LA(1) <= '$') || (input.LA(1) >= '&' && input.LA(1) <= 'Z') || (input.LA(1) >= '^' && input.LA(1) <= 'z') || input.LA(1) == '|' || (input.LA(1) >= '~' && input.LA(1) <= '\uFFFE'))
                                {
                                    input.Consume();
                                }
                                else
                                {
                                    MismatchedSetException mse = new MismatchedSetException(null, input);
                                    Recover(mse);
                                    throw mse;
                                }
                            }
                            else
                            {
                                if (cnt2 >= 1)
                                    break;
                                EarlyExitException eee = new EarlyExitException( 2, input );
                                throw eee;
                            }
                            cnt2++;
                        }
                    }
                    finally
                    {
                        // do for sure before leaving
                    }
                    _channel = TOKEN_CHANNEL;
                }

                state.type = _type;
                state.channel = _channel;
            }
            finally
            {
                // do for sure before leaving
            }
        }
        // $ANTLR end "TEXT"

        // $ANTLR start "COMMENT"
        [GrammarRule("COMMENT")]
        private void mCOMMENT()
        {
            try
            {
                int _type = COMMENT;
                int _channel = TokenChannels.Default;
                {
                    Match('%'); 
                    try
                    {
                    while (true)
                    {
                        int alt3 = 2;
                        try
                        {
                            int LA3_0 = input.LA(1);

                            if ((LA3_0 >= '\u0000' && LA3_0 <= '\t') || (LA3_0 >= '\u000B' && LA3_0 <= '\f') || (LA3_0 >= '\u000E' && LA3_0 <= '\uFFFF'))
                            {
                                alt3 = 1;
                            }
                        }
                        finally
                        {
                            // hidden block
                        }

                        if (alt3 != 1)
                            break;

                        if ((input.LA(1) >= '\u0000' && input.LA(1) <= '\t') || (input.LA(1) >= '\u000B' && input.LA(1) <= '\f') || (input.LA(1) >= '\u000E' && input.LA(1) <= '\uFFFF'))
                        {
                            input.Consume();
                        }
                        else
                        {
                            MismatchedSetException mse = new MismatchedSetException(null, input);
                            Recover(mse);
                            throw mse;
                        }
                    }
                    }
                    finally
                    {
                        // do for sure before leaving
                    }

                    int alt4 = 2;
                    try
                    {
                        try
                        {
                            int LA4_0 = input.LA(1);

                            if (LA4_0 == '\r')
                            {
                                alt4 = 1;
                            }
                        }
                        finally
                        {
                            // hidden block
                        }
                        switch (alt4)
                        {
                            case 1:
                                Match('\r');
                                break;
                        }
                    }
                    finally
                    {
                        // do for sure before leaving
                    }

                    Match('\n'); 
                    _channel = TOKEN_CHANNEL;
                }

                state.type = _type;
                state.channel = _channel;
            }
            finally
            {
                // do for sure before leaving
            }
        }
        // $ANTLR end "COMMENT"

        // $ANTLR start "WS"
        [GrammarRule("WS")]
        private void mWS()
        {
            try
            {
                int _type = WS;
                int _channel = TokenChannels.Default;
                {
                if ((input.LA(1) >= '\t' && input.LA(1) <= '\n') || input.LA(1) == '\r' || input.LA(1) == ' ')
                {
                    input.Consume();
                }
                else
                {
                    MismatchedSetException mse = new MismatchedSetException(null, input);
                    Recover(mse);
                    throw mse;
                }
                _channel = TOKEN_CHANNEL;
                }

                state.type = _type;
                state.channel = _channel;
            }
            finally
            {
                // do for sure before leaving
            }
        }
        // $ANTLR end "WS"

        // $ANTLR start "START_TAG"
        [GrammarRule("START_TAG")]
        private void mSTART_TAG()
        {
            try
            {
                int _type = START_TAG;
                int _channel = TokenChannels.Default;
                {
                    Match(@"\begin"); 

                    mCURLY_OPEN(); 
                    mID(); 
                    mCURLY_CLOSE(); 
                }

                state.type = _type;
                state.channel = _channel;
            }
            finally
            {
                // do for sure before leaving
            }
        }
        // $ANTLR end "START_TAG"

        // $ANTLR start "END_TAG"
        [GrammarRule("END_TAG")]
        private void mEND_TAG()
        {
            try
            {
                int _type = END_TAG;
                int _channel = TokenChannels.Default;
                {
                    Match(@"\end"); 

                    mCURLY_OPEN(); 
                    mID(); 
                    mCURLY_CLOSE(); 
                }

                state.type = _type;
                state.channel = _channel;
            }
            finally
            {
                // do for sure before leaving
            }
        }
        // $ANTLR end "END_TAG"

        // $ANTLR start "COMMAND"
        [GrammarRule("COMMAND")]
        private void mCOMMAND()
        {
            try
            {
                int _type = COMMAND;
                int _channel = TokenChannels.Default;
                int alt5 = 8;
                try
                {
                    int LA5_0 = input.LA(1);

                    if (((LA5_0 == '\\')))
                    {
                        switch (input.LA(2))
                        {
                        case '\\':
                            alt5 = 2;
                            break;
                        case '{':
                            alt5 = 3;
                            break;
                        case '}':
                            alt5 = 4;
                            break;
                        case ']':
                            alt5 = 5;
                            break;
                        case '[':
                            alt5 = 6;
                            break;
                        case '%':
                            alt5 = 7;
                            break;
                        case '!':
                        case '"':
                        case '#':
                        case '$':
                        case '&':
                        case '\'':
                        case '(':
                        case ')':
                        case '*':
                        case '+':
                        case ',':
                        case '-':
                        case '.':
                        case '/':
                        case ':':
                        case ';':
                        case '<':
                        case '=':
                        case '>':
                        case '?':
                        case '@':
                        case '^':
                        case '_':
                        case '`':
                        case '|':
                        case '~':
                            alt5 = 8;
                            break;
                        default:
                            alt5 = 1;
                            break;
                        }

                    }
                    else
                    {
                        NoViableAltException nvae = new NoViableAltException("", 5, 0, input, 1);

                        throw nvae;
                    }
                }
                finally
                {
                    // hidden block
                }

                switch (alt5)
                {
                    case 1:
                        {
                        Match('\\'); 
                        mID(); 
                        }
                        break;

                    case 2:
                        {
                        Match(@"\\"); 

                        }
                        break;

                    case 3:
                        {
                        Match(@"\{"); 

                        }
                        break;

                    case 4:
                        {
                        Match(@"\}"); 

                        }
                        break;

                    case 5:
                        {
                        Match(@"\]"); 

                        }
                        break;

                    case 6:
                        {
                        Match(@"\["); 

                        }
                        break;

                    case 7:
                        {
                        Match(@"\%"); 

                        }
                        break;

                    case 8:
                        {
                        Match('\\'); 
                        mSPECIALCHAR(); 
                        }
                        break;

                }
                state.type = _type;
                state.channel = _channel;
            }
            finally
            {
                // do for sure before leaving
            }
        }
        // $ANTLR end "COMMAND"

        // $ANTLR start "SQUARE_CLOSE"
        [GrammarRule("SQUARE_CLOSE")]
        private void mSQUARE_CLOSE()
        {
            try
            {
                int _type = SQUARE_CLOSE;
                int _channel = TokenChannels.Default;
                {
                    Match(']'); 
                }

                state.type = _type;
                state.channel = _channel;
            }
            finally
            {
                // do for sure before leaving
            }
        }
        // $ANTLR end "SQUARE_CLOSE"

        // $ANTLR start "SQUARE_OPEN"
        [GrammarRule("SQUARE_OPEN")]
        private void mSQUARE_OPEN()
        {
            try
            {
                int _type = SQUARE_OPEN;
                int _channel = TokenChannels.Default;
                {
                    Match('['); 
                }

                state.type = _type;
                state.channel = _channel;
            }
            finally
            {
                // do for sure before leaving
            }
        }
        // $ANTLR end "SQUARE_OPEN"

        // $ANTLR start "CURLY_OPEN"
        [GrammarRule("CURLY_OPEN")]
        private void mCURLY_OPEN()
        {
            try
            {
                int _type = CURLY_OPEN;
                int _channel = TokenChannels.Default;
                {
                    Match('{'); 
                }

                state.type = _type;
                state.channel = _channel;
            }
            finally
            {
                // do for sure before leaving
            }
        }
        // $ANTLR end "CURLY_OPEN"

        // $ANTLR start "CURLY_CLOSE"
        [GrammarRule("CURLY_CLOSE")]
        private void mCURLY_CLOSE()
        {
            try
            {
                int _type = CURLY_CLOSE;
                int _channel = TokenChannels.Default;
                {
                    Match('}'); 
                }

                state.type = _type;
                state.channel = _channel;
            }
            finally
            {
                // do for sure before leaving
            }
        }
        // $ANTLR end "CURLY_CLOSE"

        // $ANTLR start "CSV"
        [GrammarRule("CSV")]
        private void mCSV()
        {
            try
            {
                int alt6 = 2;
                try
                {
                    alt6 = dfa6.Predict(input);
                }
                catch (NoViableAltException nvae)
                {
                    throw;
                }
                finally
                {
                    // hidden block
                }

                switch (alt6)
                {
                    case 1:
                        mID();
                        Match(',');
                        mCSV();
                        break;
                    case 2:
                        mID();
                        break;
                }
            }
            finally
            {
                // do for sure before leaving
            }
        }
        // $ANTLR end "CSV"

        override public void mTokens()
        {
            int alt7 = 10;
            try
            {
                int LA7_0 = input.LA(1);

                if ((LA7_0 >= '!' && LA7_0 <= '$') || (LA7_0 >= '&' && LA7_0 <= 'Z') || (LA7_0 >= '^' && LA7_0 <= 'z') || LA7_0 == '|' || (LA7_0 >= '~' && LA7_0 <= '\uFFFE'))
                {
                    alt7 = 1;
                }
                else if ((LA7_0 == '%'))
                {
                    alt7 = 2;
                }
                else if ((LA7_0 >= '\t' && LA7_0 <= '\n') || LA7_0 == '\r' || LA7_0 == ' ')
                {
                    alt7 = 3;
                }
                else if ((LA7_0 == '\\'))
                {
                    switch (input.LA(2))
                    {
                    case 'b':
                        {
                        int LA7_5 = input.LA(3);

                        if ((LA7_5 == 'e'))
                        {
                            int LA7_7 = input.LA(4);

                            if ((LA7_7 == 'g'))
                            {
                                int LA7_9 = input.LA(5);

                                if ((LA7_9 == 'i'))
                                {
                                    int LA7_11 = input.LA(6);

                                    if ((LA7_11 == 'n'))
                                    {
                                        int LA7_13 = input.LA(7);

                                        if ((LA7_13 == '{'))
                                        {
                                            alt7 = 4;
                                        }
                                        else
                                        {
                                            alt7 = 6;
                                        }
                                    }
                                    else
                                    {
                                        alt7 = 6;
                                    }
                                }
                                else
                                {
                                    alt7 = 6;
                                }
                            }
                            else
                            {
                                alt7 = 6;
                            }
                        }
                        else
                        {
                            alt7 = 6;
                        }
                        }
                        break;
                    case 'e':
                        {
                        int LA7_6 = input.LA(3);

                        if ((LA7_6 == 'n'))
                        {
                            int LA7_8 = input.LA(4);

                            if ((LA7_8 == 'd'))
                            {
                                int LA7_10 = input.LA(5);

                                if ((LA7_10 == '{'))
                                {
                                    alt7 = 5;
                                }
                                else
                                {
                                    alt7 = 6;
                                }
                            }
                            else
                            {
                                alt7 = 6;
                            }
                        }
                        else
                        {
                            alt7 = 6;
                        }
                        }
                        break;
                    default:
                        alt7 = 6;
                        break;
                    }

                }
                else if ((LA7_0 == ']'))
                {
                    alt7 = 7;
                }
                else if ((LA7_0 == '['))
                {
                    alt7 = 8;
                }
                else if ((LA7_0 == '{'))
                {
                    alt7 = 9;
                }
                else if ((LA7_0 == '}'))
                {
                    alt7 = 10;
                }
                else 
                {
                    NoViableAltException nvae = new NoViableAltException("", 7, 0, input, 1);

                    throw nvae;
                }
            }
            finally
            {
                // hidden block
            }

            switch (alt7)
            {
                case 1:
                    {
                    mTEXT(); 
                    }
                    break;

                case 2:
                    {
                    mCOMMENT(); 
                    }
                    break;

                case 3:
                    {
                    mWS(); 
                    }
                    break;

                case 4:
                    {
                    mSTART_TAG(); 
                    }
                    break;

                case 5:
                    {
                    mEND_TAG(); 
                    }
                    break;

                case 6:
                    {
                    mCOMMAND(); 
                    }
                    break;

                case 7:
                    {
                    mSQUARE_CLOSE(); 
                    }
                    break;

                case 8:
                    {
                    mSQUARE_OPEN(); 
                    }
                    break;

                case 9:
                    {
                    mCURLY_OPEN(); 
                    }
                    break;

                case 10:
                    {
                    mCURLY_CLOSE(); 
                    }
                    break;

            }
        }


        #endregion

        protected override void InitDFAs()
        {
            base.InitDFAs();
            dfa6 = new CsvPredictionDfa(this);
        }

        #region DFA
        CsvPredictionDfa dfa6;

        private sealed class CsvPredictionDfa : DFA
        {
            private const string DFA6_eofS =
                "\x004\uFFFF";
            private const string DFA6_minS =
                "\x001\x000\x003\uFFFF";
            private const string DFA6_maxS =
                "\x001\uFFFE\x003\uFFFF";
            private const string DFA6_specialS =
                "\x004\uFFFF}>";
            private static readonly string[] DFA6_transitionS =
                {
                    StringResources.fc(169374),
                    StringResources.fc(169374),
                    "",
                    ""
                };

            private static readonly short[] DFA6_eot = DFA.UnpackEncodedString(StringResources.fc(169403));
            private static readonly short[] DFA6_eof = DFA.UnpackEncodedString(DFA6_eofS);
            private static readonly char[] DFA6_min = DFA.UnpackEncodedStringToUnsignedChars(DFA6_minS);
            private static readonly char[] DFA6_max = DFA.UnpackEncodedStringToUnsignedChars(DFA6_maxS);
            private static readonly short[] DFA6_accept = DFA.UnpackEncodedString(StringResources.fc(169435));
            private static readonly short[] DFA6_special = DFA.UnpackEncodedString(DFA6_specialS);
            private static readonly short[][] DFA6_transition;

            static CsvPredictionDfa()
            {
                int numStates = DFA6_transitionS.Length;
                DFA6_transition = new short[numStates][];
                for (int i = 0; i < numStates; i++)
                {
                    DFA6_transition[i] = DFA.UnpackEncodedString(DFA6_transitionS[i]);
                }
            }

            public CsvPredictionDfa(BaseRecognizer recognizer)
            {
                this.recognizer = recognizer;
                this.decisionNumber = 6;
                this.eot = DFA6_eot;
                this.eof = DFA6_eof;
                this.min = DFA6_min;
                this.max = DFA6_max;
                this.accept = DFA6_accept;
                this.special = DFA6_special;
                this.transition = DFA6_transition;
            }

            override public string Description
            {
                get { return "49:1: CSV : ( ID ',' CSV | ID );"; }
            }

            public override void Error(NoViableAltException nvae)
            {
            }
        }

        #endregion 
    }
}
