/*
 * Replaces parameter descriptions with localized text. For each entry in the shared device
 * parameter view that already has a description, the parameter's name is looked up as a resource
 * key in the current culture.
 */
using PelneTia;
using System;
using UniversalConnect;
using UniversalConnect.Memory;
using WPFLocalizeExtension.Engine;

namespace CyvaLio.Utility {
    public class ParametersTranslator : ObservableObject {

        static ParametersTranslator _instance;
        public static ParametersTranslator Instance {
            get {
                if (_instance == null) {
                    _instance = new ParametersTranslator();
                }
                return _instance;
            }
        }

        public CommonResources CommResources {
            get {
                return CommonResources.Instance;
            }
        }
        public void Translate() {

            // Localize the parameters

            foreach (ParameterView parView in CommResources.DeviceParametersView) {
                if (parView.Description != null) {
                    try {
                        // ToString turns the lookup result into text. If the lookup or that
                        // conversion throws, the exception is caught, the description keeps its
                        // previous value, and the loop goes on.
                        parView.Description = LocalizeDictionary.Instance.GetLocalizedObject(parView.Name, null, LocalizeDictionary.Instance.Culture).ToString();
                    } catch (Exception ex) {
                        string s = ex.Message;
                    }
                }
            }
        }
    }
}
