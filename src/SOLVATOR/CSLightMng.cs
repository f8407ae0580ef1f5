/*
 * Runs game scripts through the script environment m_env. Awake registers each top-level type of
 * the SOLVATOR.Scripts namespace in this assembly; the game then calls static functions, creates
 * instances and calls member hooks by name, and each call is tracked on m_callStack for dumpStack.
 * runScriptEntry makes the scene's entry object, runs its start and then the queued script text.
 * eval and execute interpret a small statement language by recursive descent, reaching types,
 * members and methods by reflection.
 */
namespace SOLVATOR {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Reflection;
	using UnityEngine;

	/// <summary>
	/// Script host: runs the scene entry scripts and the script classes the game calls by name, through the CSLight environment.
	/// </summary>
	[AddComponentMenu("MonoSingletons/CSLightMng")]
	public class CSLightMng : MonoSingleton<CSLightMng>
	{
		public delegate void WaitTimeDele();
		public delegate void WWWDele(WWW www);

		private global::A.tc m_env;
		private global::a.Y m_curEntry = null;
		/// <summary>
		/// Script text queued by addNextEntryPrevScript, run once after the next entry script's
		/// start.
		/// </summary>
		private List<string> m_listNextEntryPrevScript = new List<string>();
		/// <summary>
		/// Names of the calls in progress, innermost last; dumpStack prints them innermost first.
		/// </summary>
		private List<string> m_callStack = new List<string>();

		protected override void Awake()
		{
			base.Awake();
			// m_env comes from B.Q.afm, and B.Q.A() is called first while that is still null.
			if (global::B.Q.afm == null)
				global::B.Q.A();
			m_env = global::B.Q.afm;
			foreach (Type t in typeof(CSLightMng).Assembly.GetTypes()) // the game's scripts (src/Scripts/CSLight)
				if (t.Namespace == "SOLVATOR.Scripts" && !t.IsNested)
					m_env.A(new global::a.S(t, null));
		}

		private object call(string name, Func<object> fun)
		{
			m_callStack.Add(name);
			try
			{
				return fun();
			}
			finally
			{
				// The pop is in finally so the stack stays matched when a script call throws.
				m_callStack.RemoveAt(m_callStack.Count - 1);
			}
		}

		// a script defines only the functions it needs: a missing one is skipped.
		// CSUnit_013, CSUnit_warrior and the like, names that differ only by a key, reach their family's class (CSUnit) with the key first
		public object callScriptStaticFun(string className, string funName, params object[] args)
		{
			string typeName = className;
			int sep = className.LastIndexOf('_');
			// Only a name that is not registered itself and has an underscore after its first
			// character is split. Example: CSUnit_013 calls CSUnit with int 13 ahead of the other
			// arguments, and CSUnit_warrior passes the string "warrior" instead.
			if (m_env.FindType(className) == null && sep > 0)
			{
				typeName = className.Substring(0, sep);
				string key = className.Substring(sep + 1);
				int id;
				object[] keyArgs = new object[args.Length + 1];
				keyArgs[0] = int.TryParse(key, out id) ? (object)id : key;
				args.CopyTo(keyArgs, 1);
				args = keyArgs;
			}
			Type type = findType(typeName);
			// An unknown type still goes to the environment; only a known type without a public
			// method of that name returns null.
			if (type != null && type.GetMethod(funName) == null)
				return null;
			return call(className + "." + funName, () => m_env.CallStatic(typeName, funName, args));
		}

		public object callScriptNewInstance(string className, params object[] args)
		{
			return call(className, () => m_env.New(className, args));
		}

		// a script defines only the hooks it needs: a missing one is skipped
		public object callScriptMemberFun(global::a.Y instance, string funName, params object[] args)
		{
			// Returns null without calling when the instance is null or its value's type has no
			// public method of that name.
			if (instance == null || instance.value.GetType().GetMethod(funName) == null)
				return null;
			return call(instance.value.GetType().Name + "." + funName, () => m_env.CallMember(instance, funName, args));
		}

		public void setScriptMemberVal(global::a.Y instance, string memberName, object val)
		{
			m_env.SetMember(instance, memberName, val);
		}

		public object callCurEntryMemberFun(string funName, params object[] args)
		{
			return callScriptMemberFun(m_curEntry, funName, args);
		}

		// the scene's entry script: its start runs, then the scripts queued for it
		public void runScriptEntry(string entryName)
		{
			m_curEntry = (global::a.Y)callScriptNewInstance(entryName);
			callScriptMemberFun(m_curEntry, "start");
			// Queued text runs after start; if it throws, the queue is not cleared.
			foreach (string code in m_listNextEntryPrevScript)
				execute(code);
			m_listNextEntryPrevScript.Clear();
		}

		public void addNextEntryPrevScript(string code)
		{
			m_listNextEntryPrevScript.Add(code);
		}

		public void clearPrevScript()
		{
			m_listNextEntryPrevScript.Clear();
		}

		// calls done(unit) once the generator has made the unit of the model
		public void runGenUnitDele(UnitGenerator.unitGeneratorDone done, int modelID, float timeGap)
		{
			StartCoroutine(genUnitThread(done, modelID, timeGap));
		}

		private IEnumerator genUnitThread(UnitGenerator.unitGeneratorDone done, int modelID, float timeGap)
		{
			Unit unit;
			// Polls the generator once a frame until it returns a unit; Clear's StopAllCoroutines
			// drops a pending wait, and done is then never called.
			while ((unit = MonoSingleton<UnitGenerator>.Instance.generateNormalUnitAsync(modelID, timeGap)) == null)
				yield return null;
			done(unit);
		}

		public string dumpStack(string title)
		{
			string ret = title ?? "script stack:";
			for (int i = m_callStack.Count - 1; i >= 0; --i)
				ret += "\n  at " + m_callStack[i];
			return ret;
		}

		public override void Clear()
		{
			base.Clear();
			// Coroutines stop before the entry's clear hook runs, and the entry is dropped last so
			// that hook can still be reached.
			StopAllCoroutines();
			callCurEntryMemberFun("clear");
			m_curEntry = null;
		}

		#region script text
		// statements of script text: "return e;", "if (e) s [else s]", "e;" where e is a chain of
		// type names, members and calls with literal or nested arguments; a cast "(T)e" passes e on
		public object eval(string code)
		{
			object ret = null;
			ScriptReader reader = new ScriptReader(this, code);
			// Statements run in turn until one executes a return; with no return the result is
			// null.
			while (!reader.end && !reader.statement(true, ref ret)) { }
			return ret;
		}

		public void execute(string code)
		{
			call("execute", () => eval(code));
		}

		private Type findType(string name)
		{
			global::a.S binding = m_env.FindType(name);
			return binding == null ? null : binding.A;
		}

		private class TypeRef
		{
			/// <summary>
			/// Marks a name that resolved to a type, so the next member is looked up as static; a
			/// chain that ends on a type yields null.
			/// </summary>
			public Type type;
		}

		private class ScriptReader
		{
			private CSLightMng m_mng;
			private string m_code;
			private int m_pos = 0;

			public ScriptReader(CSLightMng mng, string code)
			{
				m_mng = mng;
				m_code = code;
			}

			public bool end { get { skip(); return m_pos >= m_code.Length; } }

			private void skip()
			{
				while (m_pos < m_code.Length && char.IsWhiteSpace(m_code[m_pos]))
					++m_pos;
			}

			private bool next(string token)
			{
				skip();
				if (string.CompareOrdinal(m_code, m_pos, token, 0, token.Length) != 0)
					return false;
				if (char.IsLetter(token[0]) && m_pos + token.Length < m_code.Length && char.IsLetterOrDigit(m_code[m_pos + token.Length]))
					return false;
				m_pos += token.Length;
				return true;
			}

			private void expect(string token)
			{
				if (!next(token))
					throw new FormatException(string.Format("script: '{0}' expected at {1}: {2}", token, m_pos, m_code));
			}

			private string ident()
			{
				skip();
				int start = m_pos;
				while (m_pos < m_code.Length && (char.IsLetterOrDigit(m_code[m_pos]) || m_code[m_pos] == '_'))
					++m_pos;
				return m_code.Substring(start, m_pos - start);
			}

			// true when a return statement ended the script
			public bool statement(bool run, ref object ret)
			{
				// A block runs its statements up to the closing brace and ends at once when a
				// return inside it runs.
				if (next("{"))
				{
					while (!next("}"))
						if (statement(run, ref ret))
							return true;
					return false;
				}
				if (next("if"))
				{
					expect("(");
					object test = expression(run);
					// Both branches are always parsed, the untaken one with run false so its
					// syntax is consumed without effects; while running, a non-bool condition
					// throws.
					bool cond = run && (bool)test;
					expect(")");
					if (statement(cond, ref ret))
						return true;
					return next("else") && statement(run && !cond, ref ret);
				}
				bool isReturn = next("return");
				object val = expression(run);
				next(";");
				if (run && isReturn)
				{
					ret = val;
					return true;
				}
				return false;
			}

			private object expression(bool run)
			{
				return binary(run, 0);
			}

			// level 0: "||", level 1: "&&", level 2: "==" and "!=", each grouping left to right
			private object binary(bool run, int level)
			{
				if (level == 3)
					return unary(run);
				object val = binary(run, level + 1);
				string[] ops = level == 0 ? new string[] { "||" } : level == 1 ? new string[] { "&&" } : new string[] { "==", "!=" };
				bool more = true;
				while (more)
				{
					more = false;
					foreach (string op in ops)
					{
						if (!next(op))
							continue;
						more = true;
						if (op == "==" || op == "!=")
						{
							object right = binary(run, level + 1);
							if (run)
								val = Equals(val, right) == (op == "==");
						}
						else
						{
							// Short-circuits: the right side runs only when the left is true for
							// && or false for ||, and is otherwise parsed with run false. Example:
							// false && x stays false and x is never evaluated.
							bool sub = run && ((bool)val == (op == "&&"));
							object right = binary(sub, level + 1);
							if (run)
								val = sub ? (bool)right : (bool)val;
						}
						break;
					}
				}
				return run ? val : null;
			}

			private object unary(bool run)
			{
				if (next("!"))
				{
					object val1 = unary(run);
					return run && !(bool)val1;
				}
				object val = primary(run);
				while (next("."))
					val = member(val, ident(), run);
				return val is TypeRef ? null : val;
			}

			private object primary(bool run)
			{
				skip();
				char c = m_code[m_pos];
				if (c == '(')
				{
					// Parentheses around a registered type name, followed by an operand, make a
					// cast that returns the operand unchanged; otherwise the reader backs up and
					// parses a grouped expression, as in (true).
					int back = m_pos++;
					string name = ident();
					if (name.Length > 0 && m_mng.findType(name) != null && next(")"))
						return unary(run); // cast
					m_pos = back + 1;
					object val = expression(run);
					expect(")");
					return val;
				}
				if (c == '"')
				{
					// A string literal runs to the next double quote, with no escapes.
					int end = m_code.IndexOf('"', m_pos + 1);
					string s = m_code.Substring(m_pos + 1, end - m_pos - 1);
					m_pos = end + 1;
					return s;
				}
				if (char.IsDigit(c) || c == '-')
				{
					// A leading minus belongs to a number literal: -3 gives int -3, 2.5 gives
					// float 2.5, and 2f gives float 2.
					int start = m_pos++;
					while (m_pos < m_code.Length && (char.IsDigit(m_code[m_pos]) || m_code[m_pos] == '.'))
						++m_pos;
					string num = m_code.Substring(start, m_pos - start);
					if (next("f"))
						return float.Parse(num, CultureInfo.InvariantCulture);
					return num.Contains(".") ? (object)float.Parse(num, CultureInfo.InvariantCulture) : int.Parse(num);
				}
				string id = ident();
				if (id == "true" || id == "false")
					return id == "true";
				if (id == "null")
					return null;
				Type type = m_mng.findType(id);
				if (type == null)
					throw new FormatException("script: unknown name " + id + ": " + m_code);
				return new TypeRef { type = type };
			}

			private object member(object target, string name, bool run)
			{
				TypeRef typeRef = target as TypeRef;
				Type type = typeRef != null ? typeRef.type : (target == null ? null : target.GetType());
				// Type targets see public static members, inherited ones included; object targets
				// see public instance members.
				BindingFlags flags = BindingFlags.Public | (typeRef != null ? BindingFlags.Static | BindingFlags.FlattenHierarchy : BindingFlags.Instance);

				if (next("("))
				{
					List<object> args = new List<object>();
					while (!next(")"))
					{
						args.Add(expression(run));
						next(",");
					}
					if (!run)
						return null;
					// The first public method with this name and argument count is used; an
					// argument not already of the parameter type goes through Convert.ChangeType,
					// so int 2 reaches a float parameter as 2f.
					foreach (MethodInfo method in type.GetMethods(flags))
					{
						ParameterInfo[] ps = method.GetParameters();
						if (method.Name != name || ps.Length != args.Count)
							continue;
						object[] callArgs = new object[ps.Length];
						for (int i = 0; i < ps.Length; ++i)
							callArgs[i] = args[i] == null || ps[i].ParameterType.IsInstanceOfType(args[i]) ? args[i] : Convert.ChangeType(args[i], ps[i].ParameterType);
						return m_mng.call(type.Name + "." + name, () => method.Invoke(typeRef != null ? null : target, callArgs));
					}
					throw new MissingMethodException(type.Name, name);
				}

				// Enum values and nested types resolve even when not running, because they need no
				// target.
				if (typeRef != null && type.IsEnum)
					return Enum.Parse(type, name);
				if (typeRef != null && type.GetNestedType(name) != null)
					return new TypeRef { type = type.GetNestedType(name) };
				if (!run)
					return null;
				// A field is tried before a property, and static access passes a null target.
				FieldInfo field = type.GetField(name, flags);
				if (field != null)
					return field.GetValue(target is TypeRef ? null : target);
				return type.GetProperty(name, flags).GetValue(target is TypeRef ? null : target, null);
			}
		}
		#endregion
	}
}
