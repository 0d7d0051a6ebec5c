<html>
<head>
<title>fenvozo administration - Export results</title>
<style>
body { font-family: sans-serif; margin: 1em 2em; }
h1 { font-size: 1.4em; }
.error { color: #b00; margin: .5em 0; }
.toolbar input { margin: 1px; }
table.fields td { padding: 2px 6px; vertical-align: top; }
</style>
</head>
<body>
<h1>Export results</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="realm_export_results">
<p>%message%</p>
<input type="hidden" name="filename" value="%filename%">
<p>File: %filename%</p>
<p><button type="submit" name="action" value="export_results">Download</button> <input type="submit" name="action" value="OK"></p>
</form>
</body>
</html>
