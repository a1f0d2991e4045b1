/*
 * Hands out one shared randomizer per category name, kept in a static dictionary, so every caller
 * using the same name shares its state. Range remembers the last value it returned. With
 * NotEquealPrevGet it draws up to ten times until the result differs from that value. The int and
 * float overloads share both the remembered value and the first-call flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConvenientRandomizer {
    private float _lastRandomVal;
    private static Dictionary<string, ConvenientRandomizer> _randomCategories = new Dictionary<string, ConvenientRandomizer>();
    private bool _firstGet = true;
    private static int _maxTries = 10;

    public static ConvenientRandomizer GetByCategory(string categoryName) {
        if (_randomCategories.ContainsKey(categoryName))
            return _randomCategories[categoryName];

        ConvenientRandomizer resultRandomCategory = new ConvenientRandomizer();
        _randomCategories[categoryName] = resultRandomCategory;        
        return resultRandomCategory;
    }

    public enum Restrictions {
        None,
        NotEquealPrevGet
    }

    public float Range(float min, float max, Restrictions restrictions) {
        // The first call ignores the restriction, because there is no previous value yet.
        if (_firstGet) {
            _firstGet = false;
            _lastRandomVal = Random.Range(min, max);

            return _lastRandomVal;
        }

        switch (restrictions) {
            case Restrictions.None:
                _lastRandomVal = Random.Range(min, max);
                break;
            case Restrictions.NotEquealPrevGet:
                var localRandomValue = 0f;

                // If all ten draws equal the last value, that value is returned again. Example:
                // the int range 3 to 4 excludes the upper bound and always yields 3.
                for (var i = 0; i < _maxTries; ++i) {
                    localRandomValue = Random.Range(min, max);

                    if (localRandomValue != _lastRandomVal) {
                        _lastRandomVal = localRandomValue;
                        break;
                    }
                }
                break;
        }

        return _lastRandomVal;
    }

    public int Range(int min, int max, Restrictions restrictions) {
        if (_firstGet) {
            _firstGet = false;
            _lastRandomVal = Random.Range(min, max);

            return (int)_lastRandomVal;
        }

        switch (restrictions) {
            case Restrictions.None:
                _lastRandomVal = Random.Range(min, max);
                break;
            case Restrictions.NotEquealPrevGet:
                var localRandomValue = 0;

                for (var i = 0; i < _maxTries; ++i) {
                    localRandomValue = Random.Range(min, max);

                    if (localRandomValue != _lastRandomVal) {
                        _lastRandomVal = localRandomValue;
                        break;
                    }
                }
                break;
        }

        return (int)_lastRandomVal;
    }
}
