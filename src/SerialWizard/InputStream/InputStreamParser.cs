/*
 * Turns a text description of a byte stream into bytes. Outside double quotes, runs of characters
 * are read as hex pairs, while text inside quotes becomes ASCII bytes. '<' and '>' wrap bytes
 * whose XOR checksum is appended after them, and ';' outside quotes starts a comment that runs to
 * the end of the input. Parse drives GetNextToken and tracks open quotes and '<' on the openStates
 * stack, so any left open are reported at the end. Problems become ParserResult entries whose hot
 * spots give positions in the input, and Parse returns null if any were recorded.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SerialWizard.InputStream
{
	public class InputStreamParser
	{
		public List<ParserResult> Results
		{
			get
			{
				return results;
			}
		}

		public byte[] Parse( string data )
		{
			results = new List<ParserResult>();
			// The local stream collects the output bytes and stays null until the first Insert,
			// while this.stream is the input text. An empty or comment-only input therefore
			// returns null with no results.
			byte[] stream = null;
			try
			{
				offset = 0;
				this.stream = data;

				int lrcOffset = -1;
				InputStreamState state = InputStreamState.Begin;
				string tok;
				TokenType tt;
				while( ( tt = GetNextToken( state, out tok ) ) != TokenType.EOS )
				{
					switch( tt )
					{
						case TokenType.LRCStart:
							if( state != InputStreamState.StartLRC )
							{
								state = InputStreamState.StartLRC;
								// lrcOffset is the index in the output where the checksummed bytes
								// begin; -1 means no '<' is open. offset has already moved past
								// the '<', so offset - 1 is its column.
								lrcOffset = ( stream != null ? stream.Length : 0 );
								openStates.Push( new TokenPair( offset - 1, InputStreamState.EndLRC ) );
							}
							else
							{
								AddParseResult( "Second open LRC delimiter '<'.",
									new TokenHotSpot[] { new TokenHotSpot( FindOpenToken( InputStreamState.EndLRC ).Column, 1, HotSpotType.RelatedTo ),
                                        new TokenHotSpot( offset - 1, 1, HotSpotType.Error )});
							}
							break;
						case TokenType.LRCEnd:
							if( lrcOffset >= 0 )
							{
								// Example: for 01 "AB" <02 03> the output before '>' is 01 41 42
								// 02 03 with lrcOffset 3, so 02 XOR 03 = 01 is appended, giving 01
								// 41 42 02 03 01.
								Insert( ref stream, new byte[] { LRC( stream, lrcOffset ) } );
								state = InputStreamState.EndLRC; // state done
								openStates.Pop();
								lrcOffset = -1;
							}
							else
							{
								AddParseResult( "Missing open LRC delimiter '<' (A close LRC delimiter '>' was found)",
									new TokenHotSpot[] { new TokenHotSpot( offset - 1, 1, HotSpotType.Error ), new TokenHotSpot( 0, offset - 1, HotSpotType.MissingToken ) } );
							}
							break;
						case TokenType.StringDelimiter:
							// Each quote toggles between StartString and EndString. The new state
							// decides how following runs are converted and whether '<', '>', ';'
							// and white space count as delimiters.
							state = ( state == InputStreamState.StartString ? InputStreamState.EndString : InputStreamState.StartString );
							if( state == InputStreamState.StartString )
							{
								openStates.Push( new TokenPair( offset - 1, InputStreamState.EndString ) );
							}
							else
							{
								TokenPair pos = openStates.Pop();
								System.Diagnostics.Debug.Assert( pos.ExpectedState == InputStreamState.EndString );
							}
							break;
						case TokenType.String:
							// A run inside quotes is kept literally as ASCII, and a run elsewhere
							// is read as hex, so "AB" gives 41 42 while AB gives the single byte
							// AB.
							Insert( ref stream, state == InputStreamState.StartString ? Encoding.ASCII.GetBytes( tok ) : HexToByteArray( tok ) );
							break;
						case TokenType.Comment:
							if( state == InputStreamState.StartString )
							{
								Insert( ref stream, Encoding.ASCII.GetBytes( tok ) );
								Insert( ref stream, new byte[] { (byte)';' } );
							}
							break;
					}
				}

				checkUnclosedDelimiters( data );
			}
			catch( FormatException e )
			{
				// The error is marked across the whole input, and because results is no longer
				// empty, Parse returns null.
				AddParseResult( e.Message, new TokenHotSpot[] { new TokenHotSpot( 0, data.Length, HotSpotType.Error ) } );
			}

			return HasParserErrors() ? null : stream;
		}

		private bool HasParserErrors()
		{
			return results.Count > 0;
		}
		/// <summary>
		/// Returns the most recently opened delimiter awaiting the given state, since a stack
		/// enumerates from the top. When none is open, it returns a default pair with column 0.
		/// </summary>
		private TokenPair FindOpenToken( InputStreamState expectedState )
		{
			foreach( TokenPair openToken in openStates )
			{
				if( openToken.ExpectedState == expectedState )
					return openToken;
			}
			return new TokenPair();
		}

		private void AddParseResult( string description, TokenHotSpot[] tokenHotSpots )
		{
			results.Add( new ParserResult( description, tokenHotSpots ) );
		}
		private void checkUnclosedDelimiters( string data )
		{
			if( openStates.Count > 0 )
			{
				// Each open delimiter gets two hot spots: one on the delimiter itself and one from
				// it to the end of the input. Delimiters are popped innermost first, which also
				// leaves openStates empty, and the message lists the enum name of each awaited
				// state.
				TokenHotSpot[] tokenHotSpots = new TokenHotSpot[openStates.Count * 2];
				StringBuilder message = new StringBuilder();
				for( int i = 0; i < tokenHotSpots.Length; )
				{
					TokenPair tp = openStates.Pop();
					tokenHotSpots[i] = new TokenHotSpot( tp.Column, 1, HotSpotType.RelatedTo );
					tokenHotSpots[i + 1] = new TokenHotSpot( tp.Column, data.Length - tp.Column, HotSpotType.MissingToken );
					message.AppendFormat( "{0}\r\n", tp.ExpectedState );
					i += 2;
				}

				AddParseResult( string.Format( "Missing close symbols for the folowing delimiters:\r\n{0}", message.ToString() ), tokenHotSpots );
			}
		}

		private struct TokenPair
		{
			public TokenPair( int column, InputStreamState expectedState )
			{
				this.column = column;
				this.expectedState = expectedState;
			}
			public int Column
			{
				get { return column; }
			}
			public InputStreamState ExpectedState
			{
				get { return expectedState; }
			}

			int column;
			InputStreamState expectedState;
		}

		/// <summary>
		/// Returns one token per call, either a run of ordinary characters or a single delimiter.
		/// When a delimiter or white space ends a non-empty run, offset is stepped back, so the
		/// later ++offset leaves it on that character for the next call. Inside quotes, white space
		/// is ordinary, so "a b" yields the run a b.
		/// </summary>
		private TokenType GetNextToken( InputStreamState state, out string token )
		{
			TokenType result = TokenType.EOS;
			token = null;
			if( stream.Length > offset )
			{
				StringBuilder sb = new StringBuilder();
				bool next = true;
				while( next && stream.Length > offset )
				{
					next = false;
					// Access the character by using the standard indexer.
					switch( stream[offset] )
					{
						case '"':
							UpdateTokenType( TokenType.StringDelimiter, ref result, ref offset, sb );
							break;
						case '<':
							if( state != InputStreamState.StartString )
							{
								UpdateTokenType( TokenType.LRCStart, ref result, ref offset, sb );
							}
							else
								goto default;
							break;
						case '>':
							if( state != InputStreamState.StartString )
							{
								UpdateTokenType( TokenType.LRCEnd, ref result, ref offset, sb );
							}
							else
								goto default;
							break;
						case ';':
							if( state != InputStreamState.StartString )
							{
								UpdateTokenType( TokenType.Comment, ref result, ref offset, sb );
								// A comment runs to the end of the input.
								if( result == TokenType.Comment )
									offset = stream.Length - 1;
							}
							else
								goto default;
							break;
						case ' ':
						case '\t':
						case '\r':
						case '\n':
							// Outside quotes white space only separates hex bytes: it ends a pending
							// run and is then skipped.
							if( state != InputStreamState.StartString )
							{
								if( sb.Length > 0 )
									offset = offset - 1;
								else
									next = true;
							}
							else
								goto default;
							break;
						default:
							next = true;
							sb.Append( stream[offset] );
							result = TokenType.String;
							break;
					}
					++offset;
				}

				token = sb.ToString();
			}
			else
				result = TokenType.EOS;
			return result;
		}
		/// <summary>
		/// A delimiter becomes the token only when no run has been collected. Otherwise it is left
		/// unread by moving offset back one.
		/// </summary>
		private void UpdateTokenType( TokenType newValue, ref TokenType tt, ref int offset, StringBuilder sb )
		{
			if( sb.Length == 0 )
				tt = newValue;
			else
				offset = offset - 1;
		}

		private byte LRC( byte[] data, int offset )
		{
			byte lrc = 0;
			// data is still null when no byte came before, as in "<>"; the LRC is then 00.
			for( int i = offset; data != null && i < data.Length; i++ )
			{
				lrc ^= data[i];
			}
			return lrc;
		}

		/// <summary>
		/// A null target is treated as empty. Each call grows the array by the length of data and
		/// copies data to its end.
		/// </summary>
		private void Insert( ref byte[] target, byte[] data )
		{
			int start = target == null ? 0 : target.Length;
			Array.Resize<byte>( ref target, start + data.Length );
			Array.Copy( data, 0, target, start, data.Length );
		}

		private byte[] HexToByteArray( string value )
		{
			int length = value.Length;
			// An odd-length run is padded with a 0, so a lone last digit becomes a high nibble: F
			// gives F0, and ABC gives AB C0.
			if( value.Length % 2 != 0 )
				value += "0";
			byte[] result = new byte[value.Length / 2];
			for( int i = 0; i < value.Length; i += 2 )
			{
				string hexNum = value.Substring( i, 2 );
				int d;
				if( !IsValidHexNumber( hexNum, out d ) )
				{
					// offset is past the token here, so offset - length + i maps back to the pair
					// in the input.
					AddParseResult( "Invalid hexadecimal value.", new TokenHotSpot[] { new TokenHotSpot( offset - length + i, 2, HotSpotType.Error ) } );
				}
				else
				{
					// An invalid pair leaves 00 in its place, but the recorded error makes Parse
					// return null.
					result[i / 2] = (byte)d;
				}
			}
			return result;
		}

		private bool IsValidHexNumber( string hexValue, out int result )
		{
			return int.TryParse( hexValue, System.Globalization.NumberStyles.HexNumber, null, out result );
		}

		public struct TokenHotSpot
		{
			public TokenHotSpot( int start, int length, HotSpotType type )
			{
				this.start = start;
				this.length = length;
				this.hotSpotType = type;
			}

			public int Start
			{
				get { return start; }
				set { start = value; }
			}

			public int Length
			{
				get { return length; }
				set { length = value; }
			}

			public HotSpotType HotSpotType
			{
				get { return hotSpotType; }
				set { hotSpotType = value; }
			}

			int start;
			int length;
			HotSpotType hotSpotType;
		}

		public enum HotSpotType
		{
			Undefined,
			MissingToken,
			RelatedTo,
			Error
		}

		public struct ParserResult
		{
			public ParserResult( string description, TokenHotSpot[] hotSpots )
			{
				this.hotSpots = new List<TokenHotSpot>( hotSpots );
				this.description = description;
			}

			public string Description
			{
				get { return description; }
			}

			public List<TokenHotSpot> HotSpots
			{
				get { return hotSpots; }
			}

			string description;
			List<TokenHotSpot> hotSpots;
		}

		private enum InputStreamState
		{
			Begin,
			StartString,
			EndString,
			StartLRC,
			EndLRC
		}

		private enum TokenType
		{
			StringDelimiter,
			String,
			LRCStart,
			LRCEnd,
			Comment,
			EOS = 255
		}

		/// <summary>
		/// Parse replaces results on each call, so a list read earlier from Results keeps the
		/// messages of the previous run.
		/// </summary>
		private List<ParserResult> results = new List<ParserResult>();
		private Stack<TokenPair> openStates = new Stack<TokenPair>();
		private string stream;
		private int offset;
	}
}
