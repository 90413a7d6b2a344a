// Stand-in for I2 Localization (I2.Loc.Localize, LocalizationParamsManager, RegisterGlobalParameters): the component
// that writes its term's translation into the Text beside it, with {[NAME]} parameters filled in.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        static readonly Regex Parameter = new Regex(@"\{\[(.*?)\]\}");

        public string mTerm;

        /// <summary>The translation being applied by the latest OnLocalize.</summary>
        public static string MainTranslation { get; set; }

        public string Term
        {
            get { return mTerm; }
            set { SetTerm(value); }
        }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize(true);
        }

        /// <summary>
        /// Force is ignored, so every call translates again. I2 instead returns early, unless
        /// forced, for a disabled or inactive component or for an unchanged language. Only a
        /// UnityEngine.UI.Text on the same object gets the result, while I2 also fills other
        /// targets such as TextMeshPro.
        /// </summary>
        public void OnLocalize(bool Force = false)
        {
            if (string.IsNullOrEmpty(mTerm))
            {
                return;
            }
            var managers = GetComponents<LocalizationParamsManager>();
            MainTranslation = Parameter.Replace(LocalizationManager.GetTermTranslation(mTerm), m => ParameterValue(managers, m.Groups[1].Value) ?? m.Value);
            var text = GetComponent<Text>();
            if (text != null)
            {
                text.text = MainTranslation;
            }
        }

        void OnEnable()
        {
            OnLocalize();
        }

        static string ParameterValue(LocalizationParamsManager[] managers, string name)
        {
            foreach (var manager in managers)
            {
                var value = manager.GetParameterValue(name);
                if (value != null)
                {
                    return value;
                }
            }
            foreach (var manager in LocalizationManager.ParamManagers)
            {
                var value = manager.GetParameterValue(name);
                if (value != null)
                {
                    return value;
                }
            }
            return null;
        }
    }

    /// <summary>Values for the {[NAME]} parameters of the Localize on the same object.</summary>
    public class LocalizationParamsManager : MonoBehaviour
    {
        [Serializable]
        public struct ParamValue
        {
            public string Name;
            public string Value;
        }

        public List<ParamValue> _Params = new List<ParamValue>();

        public string GetParameterValue(string ParamName)
        {
            var index = _Params.FindIndex(p => p.Name == ParamName);
            return index < 0 ? null : _Params[index].Value;
        }

        public void SetParameterValue(string name, string value, bool localize = true)
        {
            var index = _Params.FindIndex(p => p.Name == name);
            var param = new ParamValue { Name = name, Value = value };
            if (index < 0)
            {
                _Params.Add(param);
            }
            else
            {
                _Params[index] = param;
            }
            if (localize)
            {
                GetComponent<Localize>()?.OnLocalize(true);
            }
        }
    }

    /// <summary>Base of a component that gives parameter values to every Localize while it is enabled.</summary>
    public abstract class RegisterGlobalParameters : MonoBehaviour
    {
        public virtual void OnEnable()
        {
            if (!LocalizationManager.ParamManagers.Contains(this))
            {
                LocalizationManager.ParamManagers.Add(this);
            }
        }

        public virtual void OnDisable()
        {
            LocalizationManager.ParamManagers.Remove(this);
        }

        public virtual string GetParameterValue(string ParamName)
        {
            return null;
        }
    }
}
