/*
 * Evaluates a text formula against named values. The argument lists are merged into one
 * dictionary, and the formula is parsed once by a recursive-descent Parser into nested delegates.
 * Those delegates are cached by formula text in a static dictionary shared by all instances. A
 * syntax error surfaces as a FormatException from Evaluate, while an unknown variable only logs an
 * error and reads as 0.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Formula set in the inspector, e.g. "50 + 25*(R*3+L^1.3)" or "ceil(L/5)": numbers, named variables,
/// + - * / ^ (power), parentheses and the functions round, ceil and floor.
/// </summary>
[Serializable]
public class Expression
{
	[Serializable]
	public struct Arg
	{
		public string Name;
		public float Value;

		public Arg(string _name, float _value)
		{
			Name = _name;
			Value = _value;
		}

		public static Arg Make(string _name, float _value)
		{
			return new Arg(_name, _value);
		}
	}

	[SerializeField]
	private string formula;

	/// <summary>
	/// Argument values stored with the formula; arguments passed to Evaluate override them.
	/// </summary>
	public List<Arg> SavedArguments = new List<Arg>();

	/// <summary>
	/// Keyed by formula text, so equal formulas share one compiled delegate; Evaluate locks it
	/// while looking up and adding.
	/// </summary>
	private static readonly Dictionary<string, Func<Dictionary<string, double>, double>> Compiled =
		new Dictionary<string, Func<Dictionary<string, double>, double>>();

	public Expression()
	{
		formula = string.Empty;
	}

	public Expression(string _formula)
	{
		formula = _formula;
	}

	public bool IsDefined()
	{
		return !string.IsNullOrEmpty(formula) && formula.Trim().Length > 0;
	}

	public double Evaluate(params Arg[] _args)
	{
		return Evaluate(new IList<Arg>[] { SavedArguments, _args });
	}

	/// <summary>
	/// Evaluates with the arguments of all lists; a later argument of the same name wins. Null lists are skipped.
	/// </summary>
	public double Evaluate(params IList<Arg>[] _argLists)
	{
		if (!IsDefined())
			return 0;
		var vars = new Dictionary<string, double>();
		foreach (var list in _argLists)
		{
			if (list == null)
				continue;
			// Assigning by key overwrites earlier values, which is what makes a later list win.
			foreach (var arg in list)
				vars[arg.Name] = arg.Value;
		}
		Func<Dictionary<string, double>, double> func;
		lock (Compiled)
		{
			if (!Compiled.TryGetValue(formula, out func))
			{
				func = new Parser(formula).Parse();
				Compiled.Add(formula, func);
			}
		}
		return func(vars);
	}

	public override string ToString()
	{
		return formula;
	}

	private class Parser
	{
		private readonly string text;
		private int pos;

		public Parser(string _text)
		{
			text = _text;
		}

		public Func<Dictionary<string, double>, double> Parse()
		{
			var result = ParseSum();
			SkipSpaces();
			if (pos < text.Length)
				throw Error("unexpected '" + text[pos] + "'");
			return result;
		}

		/// <summary>
		/// Precedence comes from the call chain (sums call products, products call unaries), so
		/// "1+2*3" is 7; each loop folds leftwards, making "8-2-1" equal 5.
		/// </summary>
		private Func<Dictionary<string, double>, double> ParseSum()
		{
			var left = ParseProduct();
			while (true)
			{
				if (Accept('+'))
				{
					var a = left; var b = ParseProduct();
					left = v => a(v) + b(v);
				}
				else if (Accept('-'))
				{
					var a = left; var b = ParseProduct();
					left = v => a(v) - b(v);
				}
				else
					return left;
			}
		}

		private Func<Dictionary<string, double>, double> ParseProduct()
		{
			var left = ParseUnary();
			while (true)
			{
				if (Accept('*'))
				{
					var a = left; var b = ParseUnary();
					left = v => a(v) * b(v);
				}
				else if (Accept('/'))
				{
					var a = left; var b = ParseUnary();
					left = v => a(v) / b(v);
				}
				else
					return left;
			}
		}

		private Func<Dictionary<string, double>, double> ParseUnary()
		{
			if (Accept('-'))
			{
				var a = ParseUnary();
				return v => -a(v);
			}
			if (Accept('+'))
				return ParseUnary();
			var b = ParsePrimary();
			// The exponent is parsed by ParseUnary, so "2^3^2" is 2^(3^2) = 512. A leading minus
			// wraps the whole power, so "-2^2" is -4.
			if (Accept('^'))
			{
				var e = ParseUnary();
				return v => Math.Pow(b(v), e(v));
			}
			return b;
		}

		private Func<Dictionary<string, double>, double> ParsePrimary()
		{
			SkipSpaces();
			if (Accept('('))
			{
				var inner = ParseSum();
				Expect(')');
				return inner;
			}
			int start = pos;
			// A run of digits and dots is read as one number with invariant culture, so "1.5"
			// works in any locale, while "1.2.3" makes double.Parse throw.
			if (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
			{
				while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
					pos++;
				double number = double.Parse(text.Substring(start, pos - start), CultureInfo.InvariantCulture);
				return v => number;
			}
			// Names take letters, digits and underscores but cannot start with a digit, since a
			// leading digit was already read as a number.
			while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_'))
				pos++;
			if (start == pos)
				throw Error(pos < text.Length ? "unexpected '" + text[pos] + "'" : "unexpected end");
			string name = text.Substring(start, pos - start);
			if (Accept('('))
			{
				var arg = ParseSum();
				Expect(')');
				switch (name)
				{
					// AwayFromZero gives round(2.5) = 3 and round(-2.5) = -3.
					case "round": return v => Math.Round(arg(v), MidpointRounding.AwayFromZero);
					case "ceil": return v => Math.Ceiling(arg(v));
					case "floor": return v => Math.Floor(arg(v));
					default: throw Error("unknown function " + name);
				}
			}
			// The variable is looked up on every call, so one cached delegate serves any set of
			// arguments.
			return v =>
			{
				double value;
				if (v.TryGetValue(name, out value))
					return value;
				Debug.LogError("Expression \"" + text + "\": no value for " + name);
				return 0;
			};
		}

		private void SkipSpaces()
		{
			while (pos < text.Length && char.IsWhiteSpace(text[pos]))
				pos++;
		}

		private bool Accept(char _c)
		{
			SkipSpaces();
			if (pos < text.Length && text[pos] == _c)
			{
				pos++;
				return true;
			}
			return false;
		}

		private void Expect(char _c)
		{
			if (!Accept(_c))
				throw Error("'" + _c + "' expected");
		}

		private Exception Error(string _message)
		{
			return new FormatException("Expression \"" + text + "\" at " + pos + ": " + _message);
		}
	}
}
