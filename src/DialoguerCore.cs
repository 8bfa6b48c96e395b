using UnityEngine;
using DialoguerEditor;

//our delegate type (public so other classes can hook onto callbacks)
public delegate void DialoguerCallback();
/// <summary>
/// Like DialoguerCallback, but hands listeners one untyped argument.
/// </summary>
public delegate void DialoguerObjectCallback(object aObject);
