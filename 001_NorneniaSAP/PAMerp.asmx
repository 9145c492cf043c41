<%@ WebService Language="C#" Class="Nornenia.SAP.PAMerp, Nornenia.SAP" %>
