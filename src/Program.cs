/*
 * A command-line tool that reads or changes display panel settings (brightness, light sensor,
 * keypad, function button, LEDs, panel touch, OSD) through native library calls. Main keeps the
 * second and third raw arguments in static fields and then hands the flags to the CommandLine
 * parser. RunOptions turns the first flag that is set into a get or set Action_Type, choosing set
 * when a value argument was given. DoAction then maps that type to one native call and prints the
 * result.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using CommandLine;
using System.Collections.Generic;

namespace OsdExample_CSharp
{
    class Program
    {
        /// <summary>
        /// Shared between Main and RunOptions: it holds args[2] if there is one, otherwise args[1],
        /// otherwise stays empty. RunOptions treats "not empty" as the sign to choose a set action
        /// over a get.
        /// </summary>
        public static string inputValue = string.Empty;
        /// <summary>
        /// Parsed from args[1]; int.TryParse leaves 0 when the text is not a number, so "-b abc"
        /// sets brightness to 0.
        /// </summary>
        public static int inputnumber = 0;
        /// <summary>
        /// Stays -1 only when there is no third argument; TryParse writes 0 on a non-numeric third
        /// argument, so "-u 0 x" still counts as having a mode.
        /// </summary>
        public static int inputmode = -1;
 
        /// <summary>
        /// Each flag is only a bool that picks the feature; the numbers shown in the help text are
        /// read by position from args in Main, not through these properties.
        /// </summary>
        private class Options
        {
            [Option('l', "light-sensor", HelpText = "-l Get light sensor mode \n-l <#light sensor mode>\n\t\t0 --> disable\n\t\t1 --> auto mode 1\n\t\t2 --> auto mode 2")]
            public bool LightSensor { get; set; }
            [Option('b', "brightness", Default = false, HelpText = "-b Get brightness value \n-b <#brightness value> (0-10)")]
            public bool Brightness { get; set; }
            [Option('t', "keypad", Default = false, HelpText = " -t Get keypade assignment \n-t <#mode>\n \t0 --> off\n\t\t1 --> On")]
            public bool TouchControlButton { get; set; }
            [Option('f', "function-button", Default = false, HelpText = " -f Get function button assignment \n-f <#function button>\n \t0 --> power button\n\t\t1 --> touch button\n\t\t2 --> function button")]
            public bool FunctionButton { get; set; }
            [Option('u', "led-assignment", Default = false, HelpText = " -u Get led assignment\n" +
            " -u <#LED index> <#mode>\n " +
            "\t<#LED index>\n " +
            "\t0 --> led 1\n\t\t1 --> led 2\n" +
            "\t\t<#mode>\n " +
            "\t0 --> Disable\n" +
            "\t\t1 --> LAN 1\n" +
            "\t\t2 --> LAN 2\n" +
            "\t\t3 --> LAN 3\n" +
            "\t\t4 --> LAN 4\n" +
            "\t\t5 --> UART 1 TX\n" +
            "\t\t6 --> UART 2 TX\n" +
            "\t\t7 --> UART 3 TX\n" +
            "\t\t8 --> UART 1 RX\n" +
            "\t\t9 --> UART 2 RX\n" +
            "\t\t10 --> UART 3 RX")]
            public bool LedMode { get; set; }
            [Option('p', "panel-touch-assignment", Default = false, HelpText = "-p Get panel touch assignment \n-p <#mode>\n\t\t0 --> disable\n\t\t1 --> enable")]
            public bool PanelTouchControl { get; set; }
            [Option('o', "osd-config", Default = false, HelpText = "-o Get osd config \n-o <#mode>\n\t\t0 --> disable\n\t\t1 --> enable")]
            public bool OSDConfig { get; set; }
        }
        /// <summary>
        /// Get and set values come in pairs: each get is even and its set is the next odd number.
        /// DoAction switches on these values after they are cast to int.
        /// </summary>
        private enum Action_Type
        {
            GET_BLI = 0, /* Brightner */
            SET_BLI = 1,
            GET_LSC = 2, /* Light sensor */
            SET_LSC = 3,
            GET_TCB = 4, /* Keypad */
            SET_TCB = 5,
            GET_FUC = 6, /* Function button */
            SET_FUC = 7,
            GET_LED = 8, /* LED */
            SET_LED = 9,
            GET_PTC = 10, /* Panel touch */
            SET_PTC = 11,
            GET_OSD = 12, /* OSD config */
            SET_OSD = 13,
        }

        /// <summary>
        /// Built in RunOptions and passed by value to DoAction; type holds an Action_Type value
        /// cast to int.
        /// </summary>
        public struct Action_Struct
        {
            public int type;
            /// <summary>
            /// The number from args[1]; for SET_LED it is the LED index, not the value written.
            /// </summary>
            public int setValue;
            /// <summary>
            /// The number from args[2], or -1 when absent; used only by SET_LED, SET_OSD and
            /// SET_TCB.
            /// </summary>
            public int mode;
            /// <summary>
            /// Left null by RunOptions and allocated in DoAction as the text buffer the native call
            /// fills.
            /// </summary>
            public StringBuilder returnValue;
        }

        /// <summary>
        /// The MxOsd.dll entry points take a StringBuilder as an output buffer; with CharSet.Ansi
        /// the marshaller copies the native text back into it after the call, and the int return is
        /// a status.
        /// </summary>
        [DllImport("MxOsd.dll", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MxGetBrightnessValue(StringBuilder res);   /* Get brightness value */
        [DllImport("MxOsd.dll", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MxSetBrightnessValue(int value, StringBuilder res); /* Set brightness value */
        [DllImport("MxOsd.dll", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MxGetLightSensorMode(StringBuilder res);   /* Get light sensor mode assignment */
        [DllImport("MxOsd.dll", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MxSetLightSensorMode(int value, StringBuilder res); /* Set light sensor mode assignment */
        [DllImport("MxOsd.dll", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MxGetTouchControl(StringBuilder res);  /* Get touch control button assignment */
        [DllImport("MxOsd.dll", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MxSetTouchControl(int value, StringBuilder res, int mode);   /* Set touch control button assignment */
        [DllImport("MxOsd.dll", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MxGetFunctionButton(StringBuilder res);   /* Get function button assignment */
        [DllImport("MxOsd.dll", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MxSetFunctionButton(int value, StringBuilder res); /* Set function button assignment */
        [DllImport("MxOsd.dll", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MxGetPanelTouchControl(StringBuilder res);   /* Get Panel touch assignment */
        [DllImport("MxOsd.dll", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MxSetPanelTouchControl(int value, StringBuilder res); /* Set Panel touch mode assignment */
        /// <summary>
        /// The LED functions come from MxComLED.dll and report the mode through a ref int instead
        /// of a text buffer.
        /// </summary>
        [DllImport("MxComLED.dll", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetLEDMode(int ledIndex, ref int ledMode); /* Get LED mode assignment */
        [DllImport("MxComLED.dll", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetLEDMode(int ledIndex, int ledMode); /* Set LED mode assignment */
        [DllImport("MxOsd.dll", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MxGetOSDConfig(StringBuilder res); /* Get OSD config */
        [DllImport("MxOsd.dll", SetLastError = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int MxSetOSDConfig(int value, StringBuilder res, int mode); /* Set OSD config */
        
        /// <summary>
        /// With no arguments the program does nothing at all, not even print help.
        /// </summary>
        private static void Main(string[] args)
        {
            if (args.Length != 0)
            {
                // Positional values are read straight from args, so "-u 1 4" gives inputnumber 1
                // and inputmode 4 even though the flag itself is a bool.
                if (args.Length > 1)
                {
                    inputValue = args[1];
                    int.TryParse(inputValue, out inputnumber);
                }
                if(args.Length > 2)
                {
                    inputValue = args[2];
                    int.TryParse(inputValue, out inputmode);
                }

                // Parser.Default writes its own help and error text to the console when parsing
                // fails.
                Parser.Default.ParseArguments<Options>(args)
                    .WithParsed<Options>(opts => RunOptions(opts))
                    .WithNotParsed<Options>((errs) => HandleParseError(errs));
            }
        }
        
        /// <summary>
        /// Tests the flags in a fixed order and acts on the first one set, so "-b -l" runs only the
        /// brightness branch.
        /// </summary>
        static void RunOptions(Options opts)
        {
            // The struct starts with type 0, which is GET_BLI, so if no flag matches, DoAction
            // still reads brightness.
            Action_Struct action = new Action_Struct();
            action.setValue = inputnumber;
            action.mode = inputmode;

            if (opts.Brightness == true)
            {
                if(inputValue != string.Empty)
                    action.type = (int)Action_Type.SET_BLI;
                else
                    action.type = (int)Action_Type.GET_BLI;
            }
            else if (opts.LightSensor == true)
            {
                if (inputValue != string.Empty)
                    action.type = (int)Action_Type.SET_LSC;
                else
                    action.type = (int)Action_Type.GET_LSC;
            }
            else if (opts.TouchControlButton == true)
            {
                if (inputValue != string.Empty)
                    action.type = (int)Action_Type.SET_TCB;
                else
                    action.type = (int)Action_Type.GET_TCB;
            }
            else if (opts.FunctionButton == true)
            {
                if (inputValue != string.Empty)
                    action.type = (int)Action_Type.SET_FUC;
                else
                    action.type = (int)Action_Type.GET_FUC;
            }
            else if (opts.LedMode == true)
            {
                if (inputValue != string.Empty)
                {
                    // An LED set needs both an index and a mode; with "-u 1" the mode is still -1
                    // and the process exits with code 1 before any native call.
                    if(inputmode == -1)
                    {
                        System.Console.WriteLine("Input parameter error");
                        Environment.Exit(1);
                    }
                    else
                        action.type = (int)Action_Type.SET_LED;
                }
                else
                    action.type = (int)Action_Type.GET_LED;
            }
            else if (opts.PanelTouchControl == true)
            {
                if (inputValue != string.Empty)
                    action.type = (int)Action_Type.SET_PTC;
                else
                    action.type = (int)Action_Type.GET_PTC;
            }
            else if (opts.OSDConfig == true)
            {
                if (inputValue != string.Empty)
                    action.type = (int)Action_Type.SET_OSD;
                else
                    action.type = (int)Action_Type.GET_OSD;
            }
                



            DoAction(action);

        }

        /// <summary>
        /// Adds nothing to the parser's own error output; the process then simply returns from
        /// Main.
        /// </summary>
        static void HandleParseError(IEnumerable<Error> errs)
        {
        }


        /// <summary>
        /// Each case makes one native call and prints; only the keypad cases check the native
        /// return status before printing.
        /// </summary>
        static void DoAction(Action_Struct action)
        {
            // Output slot for GetLEDMode, reused for both LED reads.
            int ledmode = 0;
            // 512-character capacity for the text the native getters and setters write back.
            action.returnValue = new StringBuilder(512);
            

            switch (action.type)
            {
                case (int)Action_Type.GET_BLI:
                    //Get brightness value
                    MxGetBrightnessValue(action.returnValue);
                    System.Console.WriteLine("Brightness value: {0}", action.returnValue);
                    break;
                case (int)Action_Type.SET_BLI:
                    //Set brightness value
                    MxSetBrightnessValue(action.setValue, action.returnValue);
                    System.Console.WriteLine("Brightness value: {0}", action.returnValue);
                    break;
                case (int)Action_Type.GET_LSC:
                    //Get light sensor mode assignment
                    MxGetLightSensorMode(action.returnValue);
                    System.Console.WriteLine("Light sensor mode assignment: {0}", action.returnValue);
                    break;
                case (int)Action_Type.SET_LSC:
                    //Set light sensor mode assignment
                    MxSetLightSensorMode(action.setValue, action.returnValue);
                    System.Console.WriteLine("Light sensor mode assignment: {0}", action.returnValue);
                    break;
                case (int)Action_Type.GET_TCB:
                    //Get touch control bottuon block mode
                    if (MxGetTouchControl(action.returnValue) != 0)
                    {
                        System.Console.WriteLine("Get keypad assignment fail.");
                        break;
                    }
                    //bit 2: power button, 3: touch button, 4: function button
                    int funbuttonmode;
                    int touchbuttonmode;
                    int powerbuttonmode;
                    // Convert.ToByte needs the buffer text to be a whole number from 0 to 255 and
                    // throws otherwise. Each shift moves the bit named in the comment above down
                    // to bit 0, but the higher bits stay too.
                    powerbuttonmode = Convert.ToByte(action.returnValue.ToString()) >> 2;
                    touchbuttonmode = Convert.ToByte(action.returnValue.ToString()) >> 3;
                    funbuttonmode = Convert.ToByte(action.returnValue.ToString()) >> 4;
                    // The three shifted values are ANDed together. For text "28" (binary 11100):
                    // 28>>2 = 7, 28>>3 = 3, 28>>4 = 1, and 7 & 3 & 1 = 1, so 1 is printed. With
                    // "12" (01100) it gives 3 & 1 & 0 = 0.
                    System.Console.WriteLine("Keypad assignment: {0}", powerbuttonmode & touchbuttonmode & funbuttonmode);
                    break;
                case (int)Action_Type.SET_TCB:
                    //SET touch control bottuon block mode
                    //Notice: must set all button(power/touch/function) with one action
                    //Set power, touch and function button
                    if (MxSetTouchControl(3, action.returnValue, action.setValue) != 0)
                    {
                        System.Console.WriteLine("Keypad assign error");
                        break;
                    }
                    System.Console.WriteLine("Keypad assignment: {0}", action.setValue);
                    break;
                case (int)Action_Type.GET_FUC:
                    //Get function bottuon assignment
                    MxGetFunctionButton(action.returnValue);
                    System.Console.WriteLine("Function button assignment: {0}", action.returnValue);
                    break;
                case (int)Action_Type.SET_FUC:
                    //SET function bottuon assignment
                    MxSetFunctionButton(action.setValue, action.returnValue);
                    System.Console.WriteLine("Function button assignment: {0}", action.returnValue);
                    break;
                case (int)Action_Type.GET_LED:
                    //Get LED assignment
                    GetLEDMode(0, ref ledmode);
                    System.Console.WriteLine("LED 0 assignment: {0}", ledmode);
                    GetLEDMode(1, ref ledmode);
                    System.Console.WriteLine("LED 1 assignment: {0}", ledmode);
                    break;
                case (int)Action_Type.SET_LED:
                    //SET LED assignment
                    SetLEDMode(action.setValue, action.mode);
                    break;
                case (int)Action_Type.GET_PTC:
                    //GET Panel touch assignment
                    MxGetPanelTouchControl(action.returnValue);
                    System.Console.WriteLine("Panel touch assignment: {0}", action.returnValue);
                    break;
                case (int)Action_Type.SET_PTC:
                    //SET Panel touch assignment
                    MxSetPanelTouchControl(action.setValue, action.returnValue);
                    System.Console.WriteLine("Panel touch assignment: {0}", action.returnValue);
                    break;
                case (int)Action_Type.GET_OSD:
                    //Get osd config
                    MxGetOSDConfig(action.returnValue);
                    System.Console.WriteLine("OSD Config status: {0}", action.returnValue);
                    break;
                case (int)Action_Type.SET_OSD:
                    //Set osd onfig
                    MxSetOSDConfig(action.setValue, action.returnValue, action.mode);
                    System.Console.WriteLine("OSD Config status: {0}", action.returnValue);
                    break;
                // Reached only if type holds a value outside Action_Type, which RunOptions never
                // assigns.
                default:
                    break;
            }
        }
    }
}
