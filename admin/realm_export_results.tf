<html>
<head>
<title>fenvozo administration - Export results</title>
<link rel="stylesheet" href="/docs/admin.css">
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
