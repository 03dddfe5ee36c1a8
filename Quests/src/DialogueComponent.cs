/*
 * A serializable dialogue line that resolves its text through Translation and then substitutes
 * keyword placeholders. A term, when set, takes priority. Otherwise the raw text and an optional
 * term format decide the lookup. AddKeywords merges extra replacements into the line before Text
 * applies them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TorvaRa;

[Serializable]
public class DialogueComponent
{
    public DialoguePanel.Expressions expression;
    public string text;
    public string term;
    public bool modal;
    public Translation.KeyWordReplacement[] keywords;

    public bool HasText
    {
        get { return !( string.IsNullOrEmpty( term ) && string.IsNullOrEmpty( text ) ); }
    }

    public void AddKeywords( Translation.KeyWordReplacement[] keywords )
    {
        // With no existing keywords, the incoming array is taken as it is.
        if( this.keywords == null || this.keywords.Length < 1 )
        {
            this.keywords = keywords;
        }
        else
        {
            // Make sure no replacements are lost.
            var temp = new List<Translation.KeyWordReplacement>();

            temp.AddRange( this.keywords );

            foreach( Translation.KeyWordReplacement k in keywords )
            {
                // Existing keys win: an incoming replacement whose key is already present is
                // dropped.
                if( !temp.Exists( x => x.key == k.key ) )
                {
                    temp.Add( k );
                }
            }

            this.keywords = temp.ToArray();
        }
    }

    public string Text( string termFormat = "" )
    {
        string translation = GetTranslation( termFormat );

        if( keywords != null && keywords.Length > 0 )
        {
            foreach( Translation.KeyWordReplacement keyword in keywords )
            {
                // Replacements run in array order, so text inserted by an earlier value can itself
                // be matched by a later key.
                translation = translation.Replace( keyword.key, keyword.value );
            }
        }

        return translation;
    }

    private string GetTranslation( string termFormat = "" )
    {
        // Lookup order is the term; else the text alone when no format is given; else the format
        // alone when the text is empty; else the format and text together.
        if( !string.IsNullOrEmpty( term ) )
        {
            return Translation.Get( term );
        }
        else if( string.IsNullOrEmpty( termFormat ) )
        {
            MKLog.Log( "Unable to Generate Term from termFormat. using text as fallback.", "purple" );

            return Translation.Get( text );
        }
        else if( string.IsNullOrEmpty( text ) )
        {
            MKLog.Log( "Term data missing. Attempting to load from termFormat", "purple" );

            return Translation.Get( termFormat );
        }
        else
        {
            MKLog.Log( "Term data missing. Attempting to load from termFormat and text", "purple" );

            return Translation.Get( termFormat, text );
        }
    }
}
