/*
 * Loads a rule assembly from a fixed path by reflection and runs the type named by its default
 * alias to obtain a DataSet. Initialize creates the rule, points its Logger property at the static
 * console writer and calls the rule's own Initialize in Client mode. ExecuteRule calls Initialize
 * before invoking Execute, so each execution uses a freshly created rule. Both public methods lock
 * on the instance, and the assembly is loaded once and cached in _assembly.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Data;

namespace Brarito.NAnt.StuDiscs.Tasks
{
    public class StuClient
    {
        private const string STU_RULE_LOGGER_PROPERTY = "Logger";
        private const string STU_RULE_LOG_HANDLER_DELEGATE = "LogHandler";
        private const string STU_RULE_LOG_HANDLER_METHOD = "LogWrapper";
        private const string STU_RULE_INITIALIZE_METHOD = "Initialize";

        protected Assembly _assembly;
        private object _rule;
        private string _ruleVersion;

        public string RuleVersion
        {
            get { return _ruleVersion; }
        }

        /// <summary>
        /// The lazy load has no lock of its own; both public entry points reach it while holding
        /// lock(this).
        /// </summary>
        protected Assembly RuleAssembly
        {
            get
            {
                if (_assembly == null)
                {
                    _assembly = Assembly.LoadFrom(@"C:\Program Files\Brarito\StuRule.dll");
                }
                return _assembly;
            }
        }

        public void Initialize()
        {
            lock (this)
            {
                string ruleAlias = GetRuleAlias();
                string ruleVersion = FileVersionInfo.GetVersionInfo(RuleAssembly.Location).FileVersion;

                Type ruleType = RuleAssembly.GetType(ruleAlias);
                _rule = Activator.CreateInstance(ruleType);
                InitializeRuleLogger(_rule, _rule.GetType());
                InvokeRuleInitialize(_rule, _rule.GetType());

                _ruleVersion = string.Format("Rule: {0} Version: {1}", ruleAlias, ruleVersion);
            }
        }

        /// <summary>
        /// CreateDelegate binds the static LogWrapper to the rule assembly's LogHandler type and
        /// throws unless that delegate's signature matches (string, Exception) returning void.
        /// </summary>
        private void InitializeRuleLogger(object ruleObject, Type ruleType)
        {
            Type lhandler = RuleAssembly.GetType(STU_RULE_LOG_HANDLER_DELEGATE);

            MethodInfo minfo = this.GetType().GetMethod(STU_RULE_LOG_HANDLER_METHOD,
                                                        BindingFlags.NonPublic | BindingFlags.Static);
            Delegate dloghandler = Delegate.CreateDelegate(lhandler, minfo);

            PropertyInfo pInfo = ruleType.GetProperty(STU_RULE_LOGGER_PROPERTY);
            pInfo.SetValue(ruleObject, dloghandler, null);
        }

        /// <summary>
        /// The mode enum is only known at run time, so the value is obtained with Enum.Parse, which
        /// throws if no member is named Client.
        /// </summary>
        private void InvokeRuleInitialize(object ruleObject, Type ruleType)
        {
            Type modeType = ruleType.Assembly.GetType("RuleExecutionMode");
            Object mode = System.Enum.Parse(modeType, "Client");

            MethodInfo initMethod = ruleType.GetMethod(STU_RULE_INITIALIZE_METHOD);
            initMethod.Invoke(ruleObject, new object[] { mode });
        }

        public DataSet ExecuteRule()
        {
            lock (this)
            {
                Type ruleType = RuleAssembly.GetType(GetRuleAlias());
                MethodInfo execute = ruleType.GetMethod("Execute");
                // Execute takes a single parameter that is itself an array, so the outer array
                // carries one empty object[] as that argument.
                object[] parameters = new object[] { new object[] { } };
                // Replaces any earlier _rule with a new, initialized instance; the nested lock is
                // re-entrant for the same thread and does not deadlock.
                Initialize();
                return (DataSet)execute.Invoke(_rule, parameters);
            }
        }

        protected virtual string GetRuleAlias()
        {
            // Indexing attrs[0] throws if the assembly has no AssemblyDefaultAliasAttribute.
            object[] attrs = RuleAssembly.GetCustomAttributes(typeof(AssemblyDefaultAliasAttribute), false);
            AssemblyDefaultAliasAttribute att = (AssemblyDefaultAliasAttribute)attrs[0];
            return att.DefaultAlias;
        }

        /// <summary>
        /// Prints only the message when e is null, otherwise the message, a newline and the
        /// exception text.
        /// </summary>
        private static void LogWrapper(string message, Exception e)
        {
            Console.WriteLine(e == null ? message : message + Environment.NewLine + e);
        }
    }
}
