/*
 * Shape of menu.json, filled by JsonUtility.FromJson in iniMenuController.loadMenuFile. Lists are
 * stored as dot-separated strings: materias holds subject keys, the nivel_ fields hold level
 * numbers per subject, and the fields named by subject and level hold topic titles.
 */
using UnityEngine;

public class MenuData
{
    /// <summary>
    /// Keys such as ciencias or fisica, which loadMaterias maps to their nom_ labels.
    /// </summary>
    public string materias = string.Empty;
    /// <summary>
    /// Display labels. These must equal the names in the loadNiveles dictionary and the loadTemas
    /// switch, e.g. Estudios Sociales for sociales.
    /// </summary>
    public string nom_ciencias = string.Empty;
    public string nom_sociales = string.Empty;
    public string nom_quimica = string.Empty;
    public string nom_civica = string.Empty;
    public string nom_biologia = string.Empty;
    public string nom_fisica = string.Empty;
    public string nom_espanol = string.Empty;
    public string nom_matematica = string.Empty;
    /// <summary>
    /// E.g. 7.8.9. Each entry becomes a level button and is matched as a string in loadTemas.
    /// </summary>
    public string nivel_ciencias = string.Empty;
    public string nivel_sociales = string.Empty;
    public string nivel_quimica = string.Empty;
    public string nivel_civica = string.Empty;
    public string nivel_biologia = string.Empty;
    public string nivel_fisica = string.Empty;
    public string nivel_espanol = string.Empty;
    public string nivel_matematica = string.Empty;

    /// <summary>
    /// Topic titles that goGame converts into game file names, so each title has to match its file
    /// after that conversion.
    /// </summary>
    public string ciencias7 = string.Empty;
    public string ciencias8 = string.Empty;
    public string ciencias9 = string.Empty;
    public string espanol7 = string.Empty;
    public string espanol8 = string.Empty;
    public string espanol9 = string.Empty;
    public string espanol10 = string.Empty;
    public string espanol11 = string.Empty;
    public string matematica7 = string.Empty;
    public string matematica8 = string.Empty;
    public string matematica9 = string.Empty;
    public string sociales7 = string.Empty;
    public string sociales8 = string.Empty;
    public string sociales9 = string.Empty;
    public string sociales10 = string.Empty;
    public string sociales11 = string.Empty;
    public string civica7 = string.Empty;
    public string civica8 = string.Empty;
    public string civica9 = string.Empty;
    public string biologia10 = string.Empty;
    public string biologia11 = string.Empty;
    public string fisica10 = string.Empty;
    public string fisica11 = string.Empty;
    public string quimica10 = string.Empty;
    public string quimica11 = string.Empty;
    public string ingles7 = string.Empty;
    public string ingles8 = string.Empty;
    public string ingles9 = string.Empty;
    public string ingles10 = string.Empty;
    public string ingles11 = string.Empty;
}
