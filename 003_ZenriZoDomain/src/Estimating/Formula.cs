/*
 * Parses a small arithmetic formula into an immutable tree of private node records using a
 * recursive-descent Parser, then evaluates that tree against a dictionary of measure values. Parse
 * runs Expression and then ExpectEnd, so leftover text is rejected. The constructor gathers every
 * Name node into Measures, which lets a caller see the needed measures before evaluating. Evaluate
 * walks the tree recursively, and errors carry the character position where the failing node
 * began.
 */
using System.Collections.Immutable;
using System.Globalization;

namespace ZenriZo.Domain.Estimating;

/// <summary>
/// A tiny, safe arithmetic-formula language. No scripting, no reflection, no IO: just numbers, the
/// four operators, parentheses and a fixed set of rounding functions. Measures are referenced by
/// name; "a2.Width" is the Width of measure a2.
/// </summary>
/// <remarks>
/// Grammar, in order of binding: expression := term (('+' | '-') term)*, term := factor (('*' | '/')
/// factor)*, factor := '-' factor | '(' expression ')' | number | ident ('(' args ')')?.
/// </remarks>
public sealed class Formula
{
    /// <summary>
    /// Only the name is checked when parsing. Argument counts are checked later by Invoke, so
    /// "round(1,2,3)" parses but throws when evaluated.
    /// </summary>
    private static readonly ImmutableHashSet<string> Functions = ["ceil", "floor", "round", "min", "max"];

    private readonly Node root;

    private Formula(string text, Node root)
    {
        Text = text;
        this.root = root;
        // Names can repeat a measure ("a*a" yields "a" twice); the hash set keeps one copy.
        Measures = [.. Names(root)];
    }

    /// <summary>The source text.</summary>
    public string Text { get; }

    /// <summary>Every measure the formula reads, in no particular order.</summary>
    public ImmutableHashSet<string> Measures { get; }

    /// <summary>Parses a formula; unbalanced brackets, unknown characters and bad functions throw.</summary>
    /// <exception cref="FormulaException">When the text is not a valid formula.</exception>
    public static Formula Parse(string text)
    {
        Parser parser = new(text);
        Node tree = parser.Expression();
        // Expression stops at the first character that is not an operator it handles. Without this
        // check, "1 2" would quietly evaluate to 1.
        parser.ExpectEnd();
        return new Formula(text, tree);
    }

    /// <summary>Evaluates the formula; throws when a measure is missing or a division by zero.</summary>
    public decimal Evaluate(IReadOnlyDictionary<string, decimal> measures) => Evaluate(root, measures);

    /// <summary>The source text.</summary>
    public override string ToString() => Text;

    /// <summary>
    /// The left operand is evaluated before the right, so its missing measure is reported first.
    /// All call arguments are evaluated before their count is checked.
    /// </summary>
    private static decimal Evaluate(Node node, IReadOnlyDictionary<string, decimal> measures) => node switch
    {
        Number number => number.Value,
        Name name => measures.TryGetValue(name.Value, out decimal value)
            ? value : throw new FormulaException($"Unknown measure '{name.Value}'.", name.Position),
        Negate negate => -Evaluate(negate.Operand, measures),
        Binary binary => Apply(binary, Evaluate(binary.Left, measures), Evaluate(binary.Right, measures)),
        Call call => Invoke(call, [.. call.Arguments.Select(argument => Evaluate(argument, measures))]),
        _ => throw new InvalidOperationException(),
    };

    /// <summary>
    /// The parser only builds '+', '-', '*' and '/', so the discard arm is division. Division by
    /// zero is caught only after both operands have been evaluated.
    /// </summary>
    private static decimal Apply(Binary binary, decimal left, decimal right) => binary.Operator switch
    {
        '+' => left + right,
        '-' => left - right,
        '*' => left * right,
        _ => right == 0 ? throw new FormulaException("Division by zero.", binary.Position) : left / right,
    };

    /// <summary>
    /// Both the function name and the shape of the argument list must match, and min and max need
    /// at least two arguments. Rounding sends midpoints away from zero, so round(2.5) is 3 and
    /// round(-2.5) is -3. The decimals argument is cast to int, which truncates it: round(2.345,
    /// 1.9) uses 1 place and gives 2.3.
    /// </summary>
    private static decimal Invoke(Call call, decimal[] arguments) => (call.Function, arguments) switch
    {
        ("ceil", [var value]) => Math.Ceiling(value),
        ("floor", [var value]) => Math.Floor(value),
        ("round", [var value]) => Math.Round(value, MidpointRounding.AwayFromZero),
        ("round", [var value, var decimals]) => Math.Round(value, (int)decimals, MidpointRounding.AwayFromZero),
        ("min", [_, _, ..]) => arguments.Min(),
        ("max", [_, _, ..]) => arguments.Max(),
        _ => throw new FormulaException($"Wrong number of arguments for '{call.Function}'.", call.Position),
    };

    /// <summary>
    /// Number nodes contribute nothing, and every other node collects the names of its children.
    /// </summary>
    private static IEnumerable<string> Names(Node node) => node switch
    {
        Name name => [name.Value],
        Negate negate => Names(negate.Operand),
        Binary binary => Names(binary.Left).Concat(Names(binary.Right)),
        Call call => call.Arguments.SelectMany(Names),
        _ => [],
    };

    /// <summary>
    /// Position is the index in the source text where the node's token starts. For a Binary node it
    /// is the index of the operator.
    /// </summary>
    private abstract record Node(int Position);

    private sealed record Number(decimal Value, int Position) : Node(Position);

    private sealed record Name(string Value, int Position) : Node(Position);

    private sealed record Negate(Node Operand, int Position) : Node(Position);

    private sealed record Binary(char Operator, Node Left, Node Right, int Position) : Node(Position);

    private sealed record Call(string Function, ImmutableArray<Node> Arguments, int Position) : Node(Position);

    private sealed class Parser
    {
        private readonly string text;
        /// <summary>
        /// This cursor only moves forward; Peek skips whitespace before every token.
        /// </summary>
        private int position;

        public Parser(string text) => this.text = text;

        public Node Expression()
        {
            Node left = Term();
            // The loop makes operators left-associative: "8-3-2" becomes (8-3)-2, which is 3, not
            // 7.
            while (Peek() is '+' or '-')
            {
                // Peek has already skipped spaces, so position points at the operator character.
                int at = position;
                left = new Binary(text[position++], left, Term(), at);
            }
            return left;
        }

        public void ExpectEnd()
        {
            SkipSpaces();
            if (position < text.Length)
                throw new FormulaException($"Unexpected '{text[position]}'.", position);
        }

        private Node Term()
        {
            Node left = Factor();
            while (Peek() is '*' or '/')
            {
                int at = position;
                left = new Binary(text[position++], left, Factor(), at);
            }
            return left;
        }

        private Node Factor()
        {
            char current = Peek();
            int at = position;

            // Unary minus recurses into Factor only, so "-2*3" negates just the 2, and "--2" is
            // allowed and equals 2.
            if (current == '-')
            {
                position++;
                return new Negate(Factor(), at);
            }
            if (current == '(')
            {
                position++;
                Node inner = Expression();
                Expect(')');
                return inner;
            }
            // A number may start with a dot (".5"). AllowDecimalPoint rejects signs and exponents,
            // and "1.2.3" is consumed whole before it fails to parse.
            if (char.IsDigit(current) || current == '.')
                return ReadNumber();
            if (char.IsLetter(current))
                return ReadNameOrCall();

            // Peek returns '\0' past the end, so the position test tells running out of text apart
            // from meeting a stray character.
            throw new FormulaException(position < text.Length ? $"Unexpected '{current}'." : "The formula ends too early.", position);
        }

        private Number ReadNumber()
        {
            int start = position;
            while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
                position++;

            if (!decimal.TryParse(text.AsSpan(start, position - start), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decimal value))
                throw new FormulaException($"'{text[start..position]}' is not a number.", start);
            return new Number(value, start);
        }

        private Node ReadNameOrCall()
        {
            int start = position;
            // After the first letter, dots and underscores are part of the name, so "a2.Width" is
            // read as one name.
            while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] is '.' or '_'))
                position++;
            string name = text[start..position];

            // A function name without "(" is read as a measure, so "max" alone is a measure called
            // max.
            if (Peek() != '(')
                return new Name(name, start);
            if (!Functions.Contains(name))
                throw new FormulaException($"Unknown function '{name}'.", start);

            position++;
            ImmutableArray<Node>.Builder arguments = ImmutableArray.CreateBuilder<Node>();
            // Empty parentheses give an empty argument list, which Invoke rejects when the formula
            // is evaluated.
            if (Peek() != ')')
            {
                arguments.Add(Expression());
                while (Peek() == ',')
                {
                    position++;
                    arguments.Add(Expression());
                }
            }
            Expect(')');
            return new Call(name, arguments.ToImmutable(), start);
        }

        private void Expect(char expected)
        {
            if (Peek() != expected)
                throw new FormulaException($"Expected '{expected}'.", position);
            position++;
        }

        private char Peek()
        {
            SkipSpaces();
            // The '\0' result matches none of Factor's cases, so running out of text ends in an
            // error.
            return position < text.Length ? text[position] : '\0';
        }

        private void SkipSpaces()
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
                position++;
        }
    }
}
