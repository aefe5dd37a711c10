/*
 * Converts JSON messages to a compact delimited text and back. Each transformer handles one value
 * shape in both directions, and a message is described by a tree of them: KeyArray holds named
 * children in a fixed order, ValueArray holds lists and ValueData holds single values, while
 * CmdTransfrom puts a command name in front. The text carries no keys, only positions, so encoding
 * and decoding must use trees with the same children in the same order. Every decoder advances a
 * shared index into the string, so each child continues where the last one stopped.
 */
using System.Collections.Generic;
using System.Text;
using SimpleJSON;

public abstract class TransfromBase
{
    /// <summary>
    /// ';' starts each field, ',' separates array values, '&amp;' ends an array count, ':' ends the
    /// command name and '^' marks an empty or null value.
    /// </summary>
    public const char c_spliteHasKey = ';';
    public const char c_splitNoKey = ',';
    public const char c_splitKeyValue = '|';
    public const char c_structSign = '&';
    public const char c_cmdSign = ':';
    public const char c_empty = '^';
    protected TransfromBase()
    {
    }
    public abstract string ToTransform(JSONNode json);
    public abstract JSONNode ToJson(string context, ref int index);
    public bool IsSplitSign(char cha)
    {
        return cha == c_spliteHasKey || cha == c_splitNoKey;
    }
    public bool IsEmtySign(char cha)
    {
        return cha == c_empty;
    }
    public bool IsStructSign(char cha)
    {
        return cha == c_structSign;
    }
    public bool IsSplitSign(char cha,bool isHasKeySign)
    {
        if (isHasKeySign)
        {
            return cha == c_spliteHasKey;
        }
        return cha == c_splitNoKey;
    }
    public bool IsKeyInsertSign(char cha)
    {
        return cha == c_splitKeyValue;
    }
}
/// <summary>
/// Encodes a list of strings. The parameterless form is one-dimensional. With a count, it expects a
/// list of rows and writes exactly count cells per row, padding short rows with '^' and dropping
/// extra cells.
/// </summary>
public class ValueArray : TransfromBase
{
    private int count;
    private bool dimensionIsOne;
    public ValueArray(int count)
    {
        this.count = count;
        this.dimensionIsOne =false;
    }
    public ValueArray()
    {
        this.count = 0;
        this.dimensionIsOne =true;
    }
    /// <summary>
    /// Each value is written with a leading ',', and the first one is then turned into ';' so the
    /// list starts like any other field. For example, one-dimensional [a,b] gives ,a,b and then
    /// ;a,b, while count 3 with rows [1,2] and [4,5,6] gives ;1,2,^,4,5,6. An empty or null list
    /// becomes ;^.
    /// </summary>
    public override string ToTransform(JSONNode json)
    {
        StringBuilder builder = new StringBuilder();
        ToTransform(json, builder, dimensionIsOne? 1 : 2);
        if (builder.Length == 0)
        {
            builder.Append(c_spliteHasKey);
            builder.Append(c_empty);
        }
        else
        {
            builder.Replace(c_splitNoKey, c_spliteHasKey, 0, 1);
        }
        return builder.ToString();
    }
    /// <summary>
    /// dimension counts the nesting left to walk. A value above 1 recurses into each element, so
    /// rows are written one after another with no marker between them, and an empty row adds no
    /// cells.
    /// </summary>
    private void ToTransform(JSONNode json,StringBuilder builder,int dimension)
    {
        if (json == null)
        {
            return;
        }
        var arr = json.AsArray;
        if (arr.Count == 0)
        {
            return;
        }
        if (dimension > 1)
        {
            for(int i = 0;i < arr.Count;++i)
            {
                ToTransform(arr[i],builder, dimension - 1);
            }
            return;
        }
        if (!dimensionIsOne)
        {
            for (int i = 0; i < count; ++i)
            {
                builder.Append(c_splitNoKey);
                if(i < arr.Count)
                {
                    builder.Append((string)arr[i]);
                }
                else
                {
                    builder.Append(c_empty);
                }
            }
        }
        else
        {
            for (int i = 0; i < arr.Count; ++i)
            {
                builder.Append(c_splitNoKey);
                builder.Append((string)arr[i]);
            }
        }
    }
    /// <summary>
    /// Reads cells until the next ';' or the end of the text, leaving index on that ';' for the
    /// next field. A cell closes at each separator or on the last character. Cells starting with
    /// '^' are skipped but still count toward a row, so padding disappears, and in two-dimensional
    /// mode every count cells form a row. Tracing ;1,2,^,4,5,6 with count 3 yields [[1,2],[4,5,6]].
    /// </summary>
    public override JSONNode ToJson(string context, ref int index)
    {
        if (IsSplitSign(context[index], true))
        {
            index++;
        }
        if (IsEmtySign(context[index]))
        {
            index++;
            return new JSONArray();
        }
        JSONArray result = new JSONArray();
        JSONArray subArr = new JSONArray();
        int subIndex = 0;
        StringBuilder sub = new StringBuilder();
        while (index < context.Length )
        {
            if (!IsSplitSign(context[index]))
            {
                sub.Append(context[index]);
            }
            if (IsSplitSign(context[index]) || index == context.Length - 1)
            {
                subIndex++;
                if (sub.Length == 0 || !IsEmtySign(sub[0]))
                {
                    subArr.Add(sub.ToString());
                }
                sub.Remove(0, sub.Length);
            }
           
            if (!dimensionIsOne&& subIndex == count)
            {
                subIndex = 0;
                result.Add(subArr);
                subArr = new JSONArray();
            }

            if (IsSplitSign(context[index], true))
            {
                break;           
            }

            index++;
        }
        if (dimensionIsOne)
        {
            return subArr;
        }
        return result;
    }

}
/// <summary>
/// Encodes a single value as ';' followed by its text, or ;^ when it is null or empty. With
/// isDataToArray, an object is instead flattened into a one-dimensional key, value list that skips
/// null values, so {x:1,y:2} becomes ;x,1,y,2. Decoding pairs that list back into an object.
/// </summary>
public class ValueData:TransfromBase{
    private bool mIsDataToArray;
    public ValueData( bool isDataToArray = false)
    {
        mIsDataToArray = isDataToArray;
    }
    public override string ToTransform(JSONNode json)
    {
        if(mIsDataToArray&&json!=null){
            var jsonClass = json.AsObject;
            JSONArray arr = new JSONArray();
            for(int i = 0;i < jsonClass.Count;i++){
                if(jsonClass[jsonClass.GetKey(i)]!=null){
                    arr.Add(jsonClass.GetKey(i));
                    arr.Add(jsonClass[jsonClass.GetKey(i)]);
                }
            }
            return new ValueArray().ToTransform(arr);
        }
        StringBuilder builder = new StringBuilder();
        builder.Append(c_spliteHasKey);//前缀分隔
        if (json == null || string.IsNullOrEmpty(json.Value))
        {
            builder.Append(c_empty);
        }
        else
        {
            builder.Append(json.Value);
        }
        return builder.ToString();
    }
    public override JSONNode ToJson(string context, ref int index)
    {
        if(mIsDataToArray){
            JSONArray arr = new ValueArray().ToJson(context,ref index).AsArray;
            JSONClass json = new JSONClass();
            for(int i = 0;i< arr.Count;i+=2 ){
                json.Add(arr[i], arr[i + 1]);
            }
            return  json;
        }
        if (IsSplitSign(context[index],true))
        {
            index++;
        }
        // A '^' decodes to null, so null and empty strings both come back as absent. Otherwise the
        // text runs to the next ',' or ';'.
        if (IsEmtySign(context[index]))
        {
            index++;
            return null;
        }
        StringBuilder builder = new StringBuilder();
        while (index < context.Length )
        {
            if (IsSplitSign(context[index]))
            {
                break;
            }
            builder.Append(context[index]);
            index++;
        }
        return new JSONData(builder.ToString());
    }
}

/// <summary>
/// Encodes an object as its children's encodings in registration order, or, with isArray, a list of
/// such objects. With isClassToArray, an object whose values are objects is sent as a list. A
/// ValueData child under the marker key is registered first, so each element carries its original
/// key in front.
/// </summary>
public class KeyArray : TransfromBase
{
    protected bool isArray;//是否是数组
    protected bool isClassToArray;//class转数组
    protected string mKeySign = "CHANGED_KEY_SIGN";
    protected List<KeyValuePair<string, TransfromBase>> childParam = new List<KeyValuePair<string, TransfromBase>>();
    public KeyArray(bool isArray, bool isClassToArray)
    {
        this.isArray = isArray;
        this.isClassToArray = isClassToArray;
        if (isClassToArray)
        {
            Set(mKeySign,new ValueData());
        }
    }
    public void Set(string key,TransfromBase trans)
    {
        childParam.Add(new KeyValuePair<string, TransfromBase>(key, trans));
    }
    /// <summary>
    /// The output starts with ';' and is followed either by the children, or for arrays by the
    /// element count, '&amp;' and then the elements; null becomes ;^. For example, with children a
    /// and b as ValueData, [{a:1,b:2},{a:3}] gives ;2&amp;;1;2;3;^.
    /// </summary>
    public override string ToTransform(JSONNode json)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(c_spliteHasKey);//前缀分隔
        if (json != null)
        {
            if (isArray)
            {
                ToTransformArray(json, builder);
            }
            else
            {
                ToTransformClass(json, builder);
            }
        }
        else
        {
            builder.Append(c_empty);
        }
        return builder.ToString();
    }
    private void ToTransformArray(JSONNode json, StringBuilder builder)
    {
        JSONArray arr;
        if (isClassToArray)
        {
            arr = new JSONArray();
            JSONClass jsonClass = json.AsObject;
            for (int i = 0; i < jsonClass.Count; i++)
            {
                // Writes each entry's key into its value object under the marker, so the key
                // travels as that element's first field.
                jsonClass[jsonClass.GetKey(i)][mKeySign] = jsonClass.GetKey(i);
                arr.Add(jsonClass[jsonClass.GetKey(i)]);
            }
        }
        else
        {
            arr = json.AsArray;
        }
        builder.Append(arr.Count);
        builder.Append('&');
        for (int i = 0; i < arr.Count; ++i)
        {
            foreach (var val in childParam)
            {
                builder.Append(val.Value.ToTransform(arr[i][val.Key]));
            }
        }
    }
    private void ToTransformClass(JSONNode json, StringBuilder builder)
    {
        foreach (var val in childParam)
        {
            builder.Append(val.Value.ToTransform(json[val.Key]));
        }
    }
    /// <summary>
    /// In array mode the digits before '&amp;' are read as the element count, and
    /// System.Int32.Parse throws if they are not a number. Then each child is decoded in order for
    /// every element, and children that decode to null are left out. For isClassToArray, the marker
    /// entry becomes the key again and is removed from the element.
    /// </summary>
    public override JSONNode ToJson(string context, ref int index)
    {
        if (IsSplitSign(context[index]))
        {
            index++;
        }
        if (IsEmtySign(context[index]))
        {
            index++;
            return null;
        }
        if (isArray)
        {
            StringBuilder builder = new StringBuilder();
            while (index < context.Length )
            {
                if (IsStructSign(context[index]))
                {
                    break;
                }
                
                builder.Append(context[index]);
                index++;
            }
            index++;
            int count = System.Int32.Parse(builder.ToString());
            JSONArray arr = new JSONArray();
            for (int i = 0; i < count; ++i)
            {
                JSONClass json = new JSONClass();
                for (int j = 0; j < childParam.Count; ++j)
                {
                    JSONNode node = childParam[j].Value.ToJson(context,ref index);
                    if(node!=null){
                        json[childParam[j].Key] = node;
                    }
                }
                arr.Add(json);
            }
            if (isClassToArray)
            {
                JSONClass json = new JSONClass();
                for (int i = 0; i < arr.Count; ++i)
                {
                    json.Add(arr[i][this.mKeySign], arr[i]);
                    arr[i].Remove(this.mKeySign);
                }
                return json;
            }
            return arr;
        }
        else
        {
            JSONClass json = new JSONClass();
            for (int j = 0; j < childParam.Count; ++j)
            {
                JSONNode node = childParam[j].Value.ToJson(context,ref index);
                if(node!=null){
                    json[childParam[j].Key] = node;
                }
            }
            return json;
        }
    }
}

/// <summary>
/// Puts the command name in front: the value under key, then ':', then the object encoding. The key
/// is removed from the passed JSON before encoding, so the caller's node loses it.
/// </summary>
public class CmdTransfrom : KeyArray
{
    private string key;
    public CmdTransfrom(string key) : base(false,false)
    {
        this.key = key;
    }
    public override string ToTransform(JSONNode json)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(json[key]+c_cmdSign);
        json.Remove(key);
        builder.Append(base.ToTransform(json));
        return builder.ToString();
    }
    public JSONNode ToJson(string context)
    {
        int index = 0;
        return ToJson(context, ref index);
    }
    /// <summary>
    /// Splits on ':' and decodes the second part from the given index, then stores the first part
    /// back under key. A body of ;^ still yields an object holding just the command. Any exception
    /// is logged and null is returned.
    /// </summary>
    public override JSONNode ToJson(string context, ref int index)
    {
        var arr = context.Split(c_cmdSign);
        try
        {
            var json = base.ToJson(arr[1], ref index);
            if(json == null){
                json = new JSONClass();
            }
            json[this.key] = arr[0];
            return json;
        }catch(System.Exception e){
            UnityEngine.Debug.LogError("解析失败，context== "+arr[1]+"   index== "+index +"\n"+ e.ToString());
        }
        return null;
    }
}
