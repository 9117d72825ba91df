/*
 * Two TextMeshPro input validators, and both reject non-digits by returning the null character.
 * The digit validator appends each digit to the end. The phone validator builds the mask as digits
 * are typed: "1234567890" becomes "(123) 456-7890".
 */
using System;
using UnityEngine;

namespace TMPro
{
    [Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");
            // Returning the null character rejects the typed character.
            if (ch < '0' || ch > '9')
            {
                return '\0';
            }
            
            // max is the length of the text before this character is added.
            var max = text.Length;

            // Each pass overwrites pos, and text is appended to only when i equals max, so the
            // outcome is that of case max. The caret ends at the new length. Trace: "(1", "(12",
            // "(123) ", "(123) 4", "(123) 45", "(123) 456-", then one digit at a time up to 14
            // characters.
            for (int i = 0; i < (max + 1); i++)
            {   
                switch (i)
                {
                    // Empty text: opens the bracket before the first digit.
                    case 0:            
                        if (i == max)
                        {
                            text += "(" + ch;
                        }
                                            
                        pos = 2;
                        break;
                    // Lengths 1, 4, 5 and 9 occur only when separators are missing, for example
                    // after deletions. These cases add the missing parts, for example "(123" + ")
                    // 4".
                    case 1:            
                        if (i == max)
                        {
                            text += ch;
                        }
                                            
                        pos = 2;
                        break;
                    case 2:
                        if (i == max)
                        {
                            text += ch;
                        }
                        
                        pos = 3;
                        break;
                    case 3:
                        if (i == max)
                        {
                            // The third digit closes the area code and adds the space.
                            text += ch + ") ";
                        }
                        
                        pos = 6;
                        break;
                    case 4:
                        if (i == max)
                        {
                            text += ") " + ch;
                        }
                        
                        pos = 7;
                        break;
                    case 5:
                        if (i == max)
                        {
                            text += " " + ch;
                        }
                        
                        pos = 7;
                        break;
                    case 6:
                        if (i == max)
                        {
                            text += ch;
                        }
                        
                        pos = 7;
                        break;
                    case 7:
                        if (i == max)
                        {
                            text += ch;
                        }
                        
                        pos = 8;
                        break;
                    case 8:
                        if (i == max)
                        {
                            // The sixth digit is followed by the hyphen.
                            text += ch + "-";
                        }
                                                        
                        pos = 10;
                        break;
                    case 9:
                        if (i == max)
                        {
                            text += "-" + ch;
                        }
                                                        
                        pos = 11;
                        break;
                    case 10:            
                        if (i == max)
                        {
                            text += ch;
                        }
                                            
                        pos = 11;
                        break;
                    case 11:            
                        if (i == max)
                        {
                            text += ch;
                        }
                                            
                        pos = 12;
                        break;
                    case 12:            
                        if (i == max)
                        {
                            text += ch;
                        }
                                            
                        pos = 13;
                        break;
                    // Length 13 takes the last digit. At 14 or more, no case appends anything and
                    // pos ends at 14.
                    case 13:            
                        if (i == max)
                        {
                            text += ch;
                        }
                                            
                        pos = 14;
                        break;
                }
            }
            
            // Returns ch for every digit, including when nothing was appended.
            return ch;
        }
    }
    
    [Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            // Each digit is added at the end and the caret moves one place, wherever the caret was
            // before.
            if (ch >= '0' && ch <= '9')
            {
                text += ch;
                pos += 1;
                return ch;
            }
            return (char)0;
        }
    }
}
