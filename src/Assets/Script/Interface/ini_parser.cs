namespace System.Data.Ini{
    ///<summary>Especifica o estilo do separador, se Equivale a chave = valor, Colon a chave: valor </summary>
    public enum Separator{
        ///<summary> chave = valor</summary>
        Equals, 
        ///<summary> chave: valor</summary>
        Colon, 
        ///<summary> chave =  valor</summary>
        EqualsReadable, 
        ///<summary> chave:  valor</summary>
        ColonReadable
    }
    ///<summary>Especifica quais os valores a serem interpretados como verdadeiro e falso</summary>
    public enum BooleanStyle{
        ///<summary>TRUE = true; FALSE = false</summary>
        TrueFalse, 
        ///<summary>TRUE = on; FALSE = off</summary>
        OnOff, 
        ///<summary>TRUE = yes; FALSE = no</summary>
        YesNo
    }
}
